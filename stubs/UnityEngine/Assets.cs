// Stand-in for the Unity engine API (only the members the game calls): assets (text, textures,
// sprites, audio clips) and the components that would show or play them. Nothing is drawn, no sound plays.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	/// <summary>A text file from Resources.</summary>
	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;

		internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

		/// <summary>The file's text (UTF-8; a byte order mark is dropped).</summary>
		public string text
		{
			get
			{
				using (StreamReader reader = new StreamReader(new MemoryStream(m_Bytes), Encoding.UTF8, true))
					return reader.ReadToEnd();
			}
		}
	}

	/// <summary>An image: its size and bytes (never drawn).</summary>
	public class Texture2D : Object
	{
		byte[] m_Png;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		internal static Texture2D Blank(string name) { return new Texture2D(2, 2) { name = name }; }

		public int width { get; private set; }

		public int height { get; private set; }

		/// <summary>Reads the size of PNG or JPEG data; false when the data is neither.</summary>
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24) return false;
			if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				width = BigEndian(data, 16);
				height = BigEndian(data, 20);
				m_Png = data;
				return true;
			}
			if (data[0] == 0xFF && data[1] == 0xD8)
			{
				for (int i = 2; i + 9 < data.Length;)
				{
					if (data[i] != 0xFF) { i++; continue; }
					byte marker = data[i + 1];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						height = (data[i + 5] << 8) | data[i + 6];
						width = (data[i + 7] << 8) | data[i + 8];
						m_Png = null;
						return true;
					}
					i += 2 + ((data[i + 2] << 8) | data[i + 3]);
				}
			}
			return false;
		}

		static int BigEndian(byte[] d, int i) { return (d[i] << 24) | (d[i + 1] << 16) | (d[i + 2] << 8) | d[i + 3]; }

		/// <summary>The PNG it was loaded from, else a blank (transparent) PNG of its size.</summary>
		public byte[] EncodeToPNG()
		{
			if (m_Png != null) return m_Png;
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, 0, 8);
			byte[] header = new byte[13];
			WriteBigEndian(header, 0, width);
			WriteBigEndian(header, 4, height);
			header[8] = 8;
			header[9] = 6;
			Chunk(png, "IHDR", header);
			MemoryStream pixels = new MemoryStream();
			using (ZLibStream z = new ZLibStream(pixels, CompressionLevel.Optimal, true))
				z.Write(new byte[(width * 4 + 1) * height], 0, (width * 4 + 1) * height);
			Chunk(png, "IDAT", pixels.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void WriteBigEndian(byte[] d, int i, int v)
		{
			d[i] = (byte)(v >> 24); d[i + 1] = (byte)(v >> 16); d[i + 2] = (byte)(v >> 8); d[i + 3] = (byte)v;
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] b = new byte[4];
			WriteBigEndian(b, 0, data.Length);
			s.Write(b, 0, 4);
			byte[] typeAndData = new byte[4 + data.Length];
			Encoding.ASCII.GetBytes(type).CopyTo(typeAndData, 0);
			data.CopyTo(typeAndData, 4);
			s.Write(typeAndData, 0, typeAndData.Length);
			uint crc = 0xFFFFFFFF;
			foreach (byte x in typeAndData)
			{
				crc ^= x;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			WriteBigEndian(b, 0, (int)~crc);
			s.Write(b, 0, 4);
		}
	}

	/// <summary>A part of a texture to show.</summary>
	public class Sprite : Object
	{
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { name = texture != null ? texture.name : "" };
		}
	}

	/// <summary>A sound asset (never played).</summary>
	public class AudioClip : Object { }

	/// <summary>Plays a clip: only the state is kept, no sound is made.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool mute;
		public bool loop;
		public float time;
		public bool playOnAwake = true;
		public int priority = 128;
		[NonSerialized] bool m_Playing;

		public bool isPlaying { get { return m_Playing; } }

		public void Play() { m_Playing = true; }

		public void Pause() { m_Playing = false; }

		public void Stop() { m_Playing = false; time = 0f; }

		void OnEnable()
		{
			if (playOnAwake && clip != null) Play();
		}

		void OnDisable() { Stop(); }
	}

	/// <summary>Shows a sprite in the world (not drawn here).</summary>
	public class SpriteRenderer : Component
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	/// <summary>Text in the world (not drawn here).</summary>
	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
	}
}
