// Stand-in for UnityEngine's Texture, Texture2D, TextAsset, Material and AssetBundle (the engine is not
// rebuilt): only the members the game calls.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		// Only PNG is read: the size comes from its IHDR header; other data leaves the texture as it was.
		public bool LoadImage(byte[] data)
		{
			byte[] png = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
			if (data == null || data.Length < 24) return false;
			for (int i = 0; i < png.Length; i++) if (data[i] != png[i]) return false;
			width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
			height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			return true;
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] _bytes;
		public TextAsset(string text) { _bytes = Encoding.UTF8.GetBytes(text); }
		public byte[] bytes { get { return _bytes; } }
	}

	public class Material : Object
	{
	}

	public class AssetBundle : Object
	{
		readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();

		// For the host or example: what the bundle holds, by the name that LoadAsset is given.
		public void AddAsset(string name, Object asset) { _assets[name] = asset; }

		public T LoadAsset<T>(string name) where T : Object
		{
			Object asset;
			return _assets.TryGetValue(name, out asset) ? asset as T : null;
		}
	}
}
