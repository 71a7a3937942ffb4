using System.IO;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// Saved data read back as one: each file of a folder (ThemeModule.Save writes one JSON file per
	/// module type) under its file name.
	/// </summary>
	public class Message : DData
	{
		public static T ReadAllPath<T>(string path) where T : DData, new()
		{
			T all = new T();
			if (Directory.Exists(path))
			{
				foreach (string file in Directory.GetFiles(path))
				{
					DData data = DData.RestoreJson(File.ReadAllText(file));
					if (data != null)
					{
						all.Set(Path.GetFileName(file), data);
					}
				}
			}
			return all;
		}
	}
}
