/*
 * Holds a name string and a separate function that supplies a name, as two independent mutable
 * fields set through the constructor.
 */
using System;

internal sealed class NamedValue2
{
	private string name;

	private Func<string> nameProvider;

	public NamedValue2(string name, Func<string> nameProvider)
	{
		this.SetName(name);
		this.SetNameProvider(nameProvider);
	}

	public string GetName()
	{
		return this.name;
	}

	public void SetName(string value)
	{
		this.name = value;
	}

	public Func<string> GetNameProvider()
	{
		return this.nameProvider;
	}

	public void SetNameProvider(Func<string> value)
	{
		this.nameProvider = value;
	}
}
