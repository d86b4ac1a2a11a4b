/*
 * Static helpers that read resources. Named strings and images come through one shared
 * ResourceManager, raw embedded bytes come from this assembly, and typed objects are built from an
 * embedded stream of a given assembly. Manifest name lookups ignore case.
 */
using System;
using System.Reflection;
using System.IO;

namespace ALVORIA.CrmDataProvider.Helper
{
	public class DPRessourceController
	{
		#region Static Function
		/// <summary>
		/// Created once, from the base name constant and this assembly, and shared by GetString and
		/// GetImage.
		/// </summary>
		internal static System.Resources.ResourceManager resourceMan = new System.Resources.ResourceManager(å28.å17, Assembly.GetExecutingAssembly());

		public static string GetString(string strName)
		{
			return resourceMan.GetString(strName); 
		}

		public static System.Drawing.Image GetImage(string strName)
		{
			return (System.Drawing.Image)(resourceMan.GetObject(strName));
		}

		public static byte[] GetBinary(string fullName)
		{
			try
			{
				string[] resourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();
				bool found = false;
				string foundName = fullName;

				for (int i = 0; i < resourceNames.Length; i++)
				{
					// The match ignores case, so "app.data.BIN" finds "App.Data.bin". The real
					// name is kept so the stream can be opened.
					if (resourceNames[i].ToUpper() == fullName.ToUpper())
					{
						found = true;
						foundName = resourceNames[i];
						break;
					}
				}

				if (!found)
				{
					return null;
				}

				Stream resourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(foundName);
				MemoryStream outputStream = new MemoryStream();
				BinaryReader reader = new BinaryReader(resourceStream);
				BinaryWriter writer = new BinaryWriter(outputStream);
				int length = (int)reader.BaseStream.Length;
				// The buffer spans the whole stream, so the loop normally copies everything in one
				// pass and stops when Read returns 0.
				byte[] buffer = new byte[length];
				int bytesRead;
				while ((bytesRead = reader.Read(buffer, 0, length)) > 0)
				{
					writer.Write(buffer, 0, bytesRead);
				}
				reader.Close();
				writer.Close();
				outputStream.Close();
				resourceStream.Close();
				return outputStream.ToArray();
			}
			catch
			{
				// Any exception also yields null, which looks the same as a missing name.
				return null;
			}
		}

		public static T GetEmbeddedRessource<T>(string strName, Assembly inRessourceAssembly)
		{
			foreach (string resourceName in inRessourceAssembly.GetManifestResourceNames())
			{
				if (resourceName.ToLower() == strName.ToLower())
				{
					Stream inputStream = inRessourceAssembly.GetManifestResourceStream(resourceName);
					inputStream.Position = 0;
					// T needs a public constructor that takes a Stream, such as Bitmap. The open
					// stream is handed to the new object.
					System.Reflection.ConstructorInfo classObject = typeof (T).GetConstructor(new Type[] {typeof (Stream)});
					if (classObject != null)
					{
						return (T) classObject.Invoke(new object[] {inputStream});
					}
				}
			}

			// Reached when no name matches or when T has no such constructor.
			throw new InvalidCastException(å28.å20);
		}

		#endregion
	}
}
