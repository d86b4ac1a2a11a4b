using System;

/// <summary>
///   Représente une ressource de classe fortement typée destinée, entre autres, à la recherche de chaînes localisées.
/// </summary>
// Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
// à l'aide d'un outil, tel que ResGen ou Visual Studio.
// Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
// avec l'option /str ou régénérez votre projet VS.
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
internal sealed class ResourceImages
{

	private static global::System.Resources.ResourceManager resourceMan;

	private static global::System.Globalization.CultureInfo resourceCulture;

	/// <summary>
	///   Retourne l'instance de ResourceManager mise en cache utilisée par cette classe.
	/// </summary>
	internal static global::System.Resources.ResourceManager GetResourceManager()
	{
		if ((resourceMan is null))
		{
			global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager(StringResolver.ResolveString(1977216110), typeof(ResourceImages).Assembly);
			resourceMan = temp;
		}
		return resourceMan;
	}

	/// <summary>
	///   Remplace la propriété CurrentUICulture du thread actuel pour toutes
	///   les recherches de ressource à l'aide de cette classe de ressource fortement typée.
	/// </summary>
	internal static global::System.Globalization.CultureInfo GetCulture()
	{
		return resourceCulture;
	}

	/// <summary>
	///   Remplace la propriété CurrentUICulture du thread actuel pour toutes
	///   les recherches de ressource à l'aide de cette classe de ressource fortement typée.
	/// </summary>
	internal static void SetCulture(global::System.Globalization.CultureInfo culture)
	{
		resourceCulture = culture;
	}

	/// <summary>
	///   Recherche une ressource localisée de type System.Drawing.Bitmap.
	/// </summary>
	internal static global::System.Drawing.Bitmap GetBitmap01()
	{
		object obj = GetResourceManager().GetObject(StringResolver.ResolveString(1977216083), resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}

	/// <summary>
	///   Recherche une ressource localisée de type System.Drawing.Bitmap.
	/// </summary>
	internal static global::System.Drawing.Bitmap GetBitmap02()
	{
		object obj = GetResourceManager().GetObject(StringResolver.ResolveString(1977216079), resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}

	/// <summary>
	///   Recherche une ressource localisée de type System.Drawing.Bitmap.
	/// </summary>
	internal static global::System.Drawing.Bitmap GetBitmap03()
	{
		object obj = GetResourceManager().GetObject(StringResolver.ResolveString(1977216163), resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}

	/// <summary>
	///   Recherche une ressource localisée de type System.Drawing.Bitmap.
	/// </summary>
	internal static global::System.Drawing.Bitmap GetBitmap04()
	{
		object obj = GetResourceManager().GetObject(StringResolver.ResolveString(1977216133), resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}

	/// <summary>
	///   Recherche une ressource localisée de type System.Drawing.Bitmap.
	/// </summary>
	internal static global::System.Drawing.Bitmap GetBitmap05()
	{
		object obj = GetResourceManager().GetObject(StringResolver.ResolveString(1977216231), resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}

	/// <summary>
	///   Recherche une ressource localisée de type System.Drawing.Bitmap.
	/// </summary>
	internal static global::System.Drawing.Bitmap GetBitmap06()
	{
		object obj = GetResourceManager().GetObject(StringResolver.ResolveString(1977216215), resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}

	/// <summary>
	///   Recherche une ressource localisée de type System.Drawing.Bitmap.
	/// </summary>
	internal static global::System.Drawing.Bitmap GetBitmap07()
	{
		object obj = GetResourceManager().GetObject(StringResolver.ResolveString(1977216207), resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}

	/// <summary>
	///   Recherche une ressource localisée de type System.Drawing.Bitmap.
	/// </summary>
	internal static global::System.Drawing.Bitmap GetBitmap08()
	{
		object obj = GetResourceManager().GetObject(StringResolver.ResolveString(1977216831), resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}

	/// <summary>
	///   Recherche une ressource localisée de type System.Drawing.Bitmap.
	/// </summary>
	internal static global::System.Drawing.Bitmap GetBitmap09()
	{
		object obj = GetResourceManager().GetObject(StringResolver.ResolveString(1977216789), resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}

	/// <summary>
	///   Recherche une ressource localisée de type System.Drawing.Bitmap.
	/// </summary>
	internal static global::System.Drawing.Bitmap GetBitmap10()
	{
		object obj = GetResourceManager().GetObject(StringResolver.ResolveString(1977216779), resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}

	/// <summary>
	///   Recherche une ressource localisée de type System.Drawing.Bitmap.
	/// </summary>
	internal static global::System.Drawing.Bitmap GetBitmap11()
	{
		object obj = GetResourceManager().GetObject(StringResolver.ResolveString(1977216867), resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}

	/// <summary>
	///   Recherche une ressource localisée de type System.Drawing.Bitmap.
	/// </summary>
	internal static global::System.Drawing.Bitmap GetBitmap12()
	{
		object obj = GetResourceManager().GetObject(StringResolver.ResolveString(1977217701), resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}

	/// <summary>
	///   Recherche une ressource localisée de type System.Drawing.Bitmap.
	/// </summary>
	internal static global::System.Drawing.Bitmap GetBitmap13()
	{
		object obj = GetResourceManager().GetObject(StringResolver.ResolveString(1977216835), resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}

	/// <summary>
	///   Recherche une ressource localisée de type System.Drawing.Bitmap.
	/// </summary>
	internal static global::System.Drawing.Bitmap GetBitmap14()
	{
		object obj = GetResourceManager().GetObject(StringResolver.ResolveString(1977216959), resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}

	/// <summary>
	///   Recherche une ressource localisée de type System.Drawing.Bitmap.
	/// </summary>
	internal static global::System.Drawing.Bitmap GetBitmap15()
	{
		object obj = GetResourceManager().GetObject(StringResolver.ResolveString(1977216915), resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}

	/// <summary>
	///   Recherche une ressource localisée de type System.Drawing.Bitmap.
	/// </summary>
	internal static global::System.Drawing.Bitmap GetBitmap16()
	{
		object obj = GetResourceManager().GetObject(StringResolver.ResolveString(1977217021), resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}

	/// <summary>
	///   Recherche une ressource localisée de type System.Drawing.Bitmap.
	/// </summary>
	internal static global::System.Drawing.Bitmap GetBitmap17()
	{
		object obj = GetResourceManager().GetObject(StringResolver.ResolveString(1977216980), resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}

	/// <summary>
	///   Recherche une ressource localisée de type System.Drawing.Bitmap.
	/// </summary>
	internal static global::System.Drawing.Bitmap GetBitmap18()
	{
		object obj = GetResourceManager().GetObject(StringResolver.ResolveString(1977216566), resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}

	/// <summary>
	///   Recherche une ressource localisée de type System.Drawing.Bitmap.
	/// </summary>
	internal static global::System.Drawing.Bitmap GetBitmap19()
	{
		object obj = GetResourceManager().GetObject(StringResolver.ResolveString(1977216532), resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}

	/// <summary>
	///   Recherche une ressource localisée de type System.Drawing.Bitmap.
	/// </summary>
	internal static global::System.Drawing.Bitmap GetBitmap20()
	{
		object obj = GetResourceManager().GetObject(StringResolver.ResolveString(1977216523), resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}

	/// <summary>
	///   Recherche une ressource localisée de type System.Drawing.Bitmap.
	/// </summary>
	internal static global::System.Drawing.Bitmap GetBitmap21()
	{
		object obj = GetResourceManager().GetObject(StringResolver.ResolveString(1977216610), resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}

	/// <summary>
	///   Recherche une ressource localisée de type System.Drawing.Bitmap.
	/// </summary>
	internal static global::System.Drawing.Bitmap GetBitmap22()
	{
		object obj = GetResourceManager().GetObject(StringResolver.ResolveString(1977216583), resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}

	/// <summary>
	///   Recherche une ressource localisée de type System.Drawing.Bitmap.
	/// </summary>
	internal static global::System.Drawing.Bitmap GetBitmap23()
	{
		object obj = GetResourceManager().GetObject(StringResolver.ResolveString(1977216699), resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}

	/// <summary>
	///   Recherche une ressource localisée de type System.Drawing.Bitmap.
	/// </summary>
	internal static global::System.Drawing.Bitmap GetBitmap24()
	{
		object obj = GetResourceManager().GetObject(StringResolver.ResolveString(1977216670), resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}

	/// <summary>
	///   Recherche une ressource localisée de type System.Drawing.Bitmap.
	/// </summary>
	internal static global::System.Drawing.Bitmap GetBitmap25()
	{
		object obj = GetResourceManager().GetObject(StringResolver.ResolveString(1977216650), resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}

	/// <summary>
	///   Recherche une ressource localisée de type System.Drawing.Bitmap.
	/// </summary>
	internal static global::System.Drawing.Bitmap GetBitmap26()
	{
		object obj = GetResourceManager().GetObject(StringResolver.ResolveString(1977217704), resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}

	/// <summary>
	///   Recherche une ressource localisée de type System.Drawing.Bitmap.
	/// </summary>
	internal static global::System.Drawing.Bitmap GetBitmap27()
	{
		object obj = GetResourceManager().GetObject(StringResolver.ResolveString(1977216745), resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}

	/// <summary>
	///   Recherche une ressource localisée de type System.Drawing.Bitmap.
	/// </summary>
	internal static global::System.Drawing.Bitmap GetBitmap28()
	{
		object obj = GetResourceManager().GetObject(StringResolver.ResolveString(1977216731), resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}

	/// <summary>
	///   Recherche une ressource localisée de type System.String.
	/// </summary>
	internal static string GetString2()
	{
		return GetResourceManager().GetString(StringResolver.ResolveString(1977215293), resourceCulture);
	}

	/// <summary>
	///   Recherche une ressource localisée de type System.Drawing.Bitmap.
	/// </summary>
	internal static global::System.Drawing.Bitmap GetBitmap29()
	{
		object obj = GetResourceManager().GetObject(StringResolver.ResolveString(1977215278), resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}

	/// <summary>
	///   Recherche une ressource localisée de type System.Drawing.Bitmap.
	/// </summary>
	internal static global::System.Drawing.Bitmap GetBitmap30()
	{
		object obj = GetResourceManager().GetObject(StringResolver.ResolveString(1977215263), resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}

	/// <summary>
	///   Recherche une ressource localisée de type System.Drawing.Bitmap.
	/// </summary>
	internal static global::System.Drawing.Bitmap GetBitmap31()
	{
		object obj = GetResourceManager().GetObject(StringResolver.ResolveString(1977215348), resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}

	/// <summary>
	///   Recherche une ressource localisée de type System.Drawing.Bitmap.
	/// </summary>
	internal static global::System.Drawing.Bitmap GetBitmap32()
	{
		object obj = GetResourceManager().GetObject(StringResolver.ResolveString(1977215337), resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}

	/// <summary>
	///   Recherche une ressource localisée de type System.Drawing.Bitmap.
	/// </summary>
	internal static global::System.Drawing.Bitmap GetBitmap33()
	{
		object obj = GetResourceManager().GetObject(StringResolver.ResolveString(1977217695), resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}
}
