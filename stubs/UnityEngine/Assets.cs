// Engine stand-in: assets and device-side components. Art is a blank placeholder, audio plays nothing,
// Animation and Animator record what plays, 2D physics keeps bodies and colliders as data (the host sends
// OnTriggerEnter2D / OnCollisionEnter2D), cameras and canvases hold their settings.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine {
	public class Texture : Object {
		internal int w = 4, h = 4;
		public int width { get { return w; } }
		public int height { get { return h; } }
	}
	public enum TextureFormat { ARGB32 = 5, RGB24 = 3, RGBA32 = 4 }
	public class Texture2D : Texture {
		Texture2D() { }
		public Texture2D(int width, int height) { w = width; h = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		/// <summary>
		/// ReadPixels and Apply do nothing in this stub, unlike Unity, where ReadPixels copies
		/// screen pixels into the texture and Apply uploads the changed pixels.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }
		/// <summary>Takes the size of a PNG; the picture itself stays blank.</summary>
		public bool LoadImage(byte[] data) {
			// Unity also decodes JPG data, but this stub returns false for anything without a PNG
			// signature and takes only the header's size bytes.
			if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
			w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
			h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			return true;
		}
		/// <summary>A blank (white) PNG of the texture's size.</summary>
		public byte[] EncodeToPNG() {
			MemoryStream raw = new MemoryStream();
			using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Fastest, true)) {
				byte[] row = new byte[1 + w * 3];
				for (int i = 1; i < row.Length; i++) row[i] = 255;
				for (int y = 0; y < h; y++) z.Write(row, 0, row.Length);
			}
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			Chunk(png, "IHDR", new byte[] { (byte)(w >> 24), (byte)(w >> 16), (byte)(w >> 8), (byte)w, (byte)(h >> 24), (byte)(h >> 16), (byte)(h >> 8), (byte)h, 8, 2, 0, 0, 0 });
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}
		static void Chunk(Stream s, string type, byte[] data) {
			byte[] head = { (byte)(data.Length >> 24), (byte)(data.Length >> 16), (byte)(data.Length >> 8), (byte)data.Length, (byte)type[0], (byte)type[1], (byte)type[2], (byte)type[3] };
			s.Write(head, 0, 8);
			s.Write(data, 0, data.Length);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++) {
				crc ^= i < 8 ? head[i] : data[i - 8];
				for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
			}
			crc = ~crc;
			s.Write(new[] { (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc }, 0, 4);
		}
	}
	public class Sprite : Object {
		Sprite() { }
		internal Sprite(Texture2D texture, string name) { this.texture = texture; this.name = name; rect = new Rect(0, 0, texture.width, texture.height); }
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) {
			Sprite s = new Sprite(texture, texture.name);
			s.rect = rect;
			return s;
		}
	}
	public class AudioClip : Object { }

	public class AudioSource : Behaviour {
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool mute { get; set; }
		public bool loop { get; set; }
		public bool isPlaying { get; private set; }
		/// <summary>
		/// In this stub isPlaying stays true until Stop is called, whereas in Unity it turns false
		/// once a non-looping clip has finished.
		/// </summary>
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
	}

	/// <summary>The legacy animation component: records the clip that plays; a clip plays for clipLength seconds.</summary>
	public class Animation : Behaviour {
		public float clipLength = 1f;
		[NonSerialized] string playing;
		[NonSerialized] float startTime;
		public string lastPlayed { get; private set; }
		public bool isPlaying { get { return playing != null && Time.time - startTime < clipLength; } }
		public bool Play() { return Play("default"); }
		public bool Play(string animation) { playing = lastPlayed = animation; startTime = Time.time; return true; }
		public bool IsPlaying(string name) { return isPlaying && playing == name; }
		public void Stop() { playing = null; }
		public void Stop(string name) { if (playing == name) playing = null; }
	}

	public class Animator : Behaviour {
		[NonSerialized] public Dictionary<string, bool> bools = new Dictionary<string, bool>();
		[NonSerialized] public List<string> triggers = new List<string>();
		public void SetBool(string name, bool value) { bools[name] = value; }
		public bool GetBool(string name) { bool v; return bools.TryGetValue(name, out v) && v; }
		public void SetTrigger(string name) { triggers.Add(name); }
	}

	public class ParticleSystem : Component {
		public float startLifetime { get; set; } = 1f;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class SpriteRenderer : Behaviour {
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
	public class Camera : Behaviour {
		/// <summary>
		/// Any Camera found counts in this stub, whereas Unity's Camera.main returns only an
		/// enabled camera tagged MainCamera.
		/// </summary>
		public static Camera main { get { return (Camera)FindObjectOfType(typeof(Camera)); } }
	}
	[RequireComponent(typeof(RectTransform))]
	public class Canvas : Behaviour {
		public RenderMode renderMode { get; set; }
		public Camera worldCamera { get; set; }
	}
	public interface ICanvasRaycastFilter {
		bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
	}
	public enum HorizontalWrapMode { Wrap, Overflow }

	public class Rigidbody2D : Component {
		public Vector2 velocity { get; set; }
		public bool isKinematic { get; set; }
		public float gravityScale { get; set; } = 1f;
	}
	public class Collider2D : Behaviour {
		public Vector2 offset { get; set; }
		public bool isTrigger { get; set; }
		public virtual Bounds bounds { get { return new Bounds(transform.position + (Vector3)offset, Vector3.zero); } }
	}
	public class BoxCollider2D : Collider2D {
		public Vector2 size { get; set; } = Vector2.one;
		/// <summary>
		/// Unlike Unity, these bounds ignore the transform's scale and rotation.
		/// </summary>
		public override Bounds bounds { get { return new Bounds(transform.position + (Vector3)offset, size); } }
	}
	public class CircleCollider2D : Collider2D {
		public float radius { get; set; } = 0.5f;
		public override Bounds bounds { get { return new Bounds(transform.position + (Vector3)offset, new Vector3(radius * 2, radius * 2)); } }
	}
	/// <summary>A contact, as the host reports it with OnCollisionEnter2D.</summary>
	public class Collision2D {
		public Collision2D(Collider2D other) { collider = other; }
		public Collider2D collider { get; private set; }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
	}
}
