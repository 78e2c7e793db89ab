/*
 * Drives two engine components through the test player loop: a spinner whose z angle steps down
 * each frame until it is stopped, and a component that keeps its own object through a level load
 * while an object without it is destroyed.
 */
using UnityEngine;
using Xunit;

public class EngineDrivenTests : SceneTest {
	[Fact]
	public void RotateAnimationTurnsEachFrameUntilStopped() {
		RotateAnimation spinner = null;
		PlayerLoop.Build(() => {
			GameObject go = UI("Spinner");
			spinner = go.AddComponent<RotateAnimation>();
			spinner.rt = (RectTransform)go.transform;
			spinner.rt.anchoredPosition = new Vector2(30, 40);
		});
		spinner.Play();
		// Play resets the anchored position and turns once right away: 360 - 24 = 336. Three
		// frames then take 3 × 24 = 72 more, giving 264, and after Stop the angle holds there.
		Assert.Equal(336f, spinner.rt.eulerAngles.z, 2);
		Assert.Equal(Vector2.zero, spinner.rt.anchoredPosition);
		PlayerLoop.RunFrames(3);
		Assert.Equal(264f, spinner.rt.eulerAngles.z, 2);
		spinner.Stop();
		PlayerLoop.RunFrames(3);
		Assert.Equal(264f, spinner.rt.eulerAngles.z, 2);
	}

	[Fact]
	public void DonotDestroyKeepsItsObjectAcrossALevelLoad() {
		GameObject kept = null, other = null;
		PlayerLoop.RegisterLevel("Menu", 1, () => new GameObject("MenuRoot"));
		PlayerLoop.Build(() => {
			kept = new GameObject("Managers");
			kept.AddComponent<DonotDestroy>();
			other = new GameObject("LoginRoot");
		});
		PlayerLoop.RunFrames(1);
		Application.LoadLevel("Menu");
		PlayerLoop.RunFrames(1);
		// Unity's overloaded equality makes a destroyed object compare equal to null, which is why
		// these checks use != and == rather than Assert.NotNull.
		Assert.True(kept != null);
		Assert.True(other == null);
		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.NotNull(GameObject.Find("MenuRoot"));
	}
}
