using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays a sprite sheet on the RawImage beside it: the texture holds rows x columns frames, left to
/// right from the top row, and each frame is shown by moving the image's uvRect onto it, fps frames a
/// second, over and over until Stop.
/// </summary>
[RequireComponent(typeof(RawImage))]
public class SpriteAnimationWrapTexture : MonoBehaviour
{
	public Texture texture;
	public int rows = 1;
	public int columns = 1;
	public float fps = 12f;

	//从第一帧开始播放
	public void Play()
	{
		Stop();
		StartCoroutine(play());
	}

	//停在当前帧
	public void Stop()
	{
		StopAllCoroutines();
	}

	IEnumerator play()
	{
		RawImage img = GetComponent<RawImage>();
		img.texture = texture;
		for (int frame = 0; ; frame = (frame + 1) % (rows * columns))
		{
			img.uvRect = new Rect((float)(frame % columns) / columns, 1f - (float)(frame / columns + 1) / rows, 1f / columns, 1f / rows);
			yield return new WaitForSeconds(1f / fps);
		}
	}
}
