/*
 * Pairs a target Type with a Binder through plain accessors; neither value is checked, so each
 * stays null until it is set.
 */
using System;

internal sealed class TypeBinding
{
    #region Fields

    private Type modelType;
    private Binder binder;

    #endregion Fields

    #region Properties

    public Type GetTargetType()
    {
        return modelType;
    }

    public void SetTargetType(Type type)
    {
        this.modelType = type;
    }

    public Binder GetBinder()
    {
        return binder;
    }

    public void SetBinder(Binder binder)
    {
        this.binder = binder;
    }

    #endregion Properties
}
