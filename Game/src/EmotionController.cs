/*
 * Shows short emotion animations for the local player and for the other side. Tapping one of
 * twelve grid squares turns the square's index into an emotion name, plays that animation on the
 * left and sends the name through WebSocketMessage. A broadcast "onFaceData" message of type
 * "emotion" plays the named animation mirrored on the right. Every spawned object is tracked in
 * emotions until a "destroyemotions" broadcast removes them all, and "setCanCreateEmotion"
 * switches spawning on or off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class EmotionController : MonoBehaviour
{
		private GameObject emotionZone;

		private GridManager gm;

		/// <summary>
		/// Horizontal slide distance in pixels, converted from 25 dp in Awake.
		/// </summary>
		private float MOVEDISTANCE;

		private bool canCreateEmotion = true;

		/// <summary>
		/// Entries are never removed when their coroutine destroys them, so the list can hold
		/// destroyed objects until DestroyEmotions clears it.
		/// </summary>
		public List<GameObject> emotions = new List<GameObject>();

		// Use this for initialization
		private void Awake ()
		{
				emotionZone = GameObject.Find ("StartGameRoot");
				gm = this.GetComponent<GridManager> ();
				MOVEDISTANCE = Global.dp2px (25);
				BroadcastManager.GetInstance ().register ("EmotionController", "onFaceData", new BroadcastManager.BroadcastEvent (onFaceData));
				BroadcastManager.GetInstance ().register ("EmotionController", "setCanCreateEmotion", new BroadcastManager.BroadcastEvent (setCreateEmotion));
				BroadcastManager.GetInstance ().register ("EmotionController", "destroyemotions", new BroadcastManager.BroadcastEvent (DestroyEmotions));
		}

		void OnDestroy ()
		{
				// Unregistering under the same names stops broadcasts from reaching this component
				// after it is gone.
				BroadcastManager.GetInstance ().unregister ("EmotionController", "onFaceData");
				BroadcastManager.GetInstance ().unregister ("EmotionController", "setCanCreateEmotion");
				BroadcastManager.GetInstance ().unregister ("EmotionController", "destroyemotions");
		}

		// Use this for initialization
		void Start ()
		{
				// The 12 used below equals the 2 × 6 squares requested here.
				gm.setGrid (2, 6);
				setClickEvent (12);
				setButtonImage (12);
		}

		void setCreateEmotion (JsonData data)
		{
				// Each call flips the flag rather than setting a value from data, so two calls
				// restore the earlier state.
				canCreateEmotion = !canCreateEmotion;
		}

		private void onFaceData (JsonData d)
		{
				// Messages without a "type" key, or of another type, are ignored.
				if (d.Keys.Contains ("type")
						&& d ["type"].ToString ().Equals ("emotion")) {
						string emotionName = d ["image"].ToString ();
						if (canCreateEmotion) {
								StartCoroutine (createEnemyFace (emotionName));
						}
				}
		}

		private void setClickEvent (int count)
		{
				for (int i = 0; i < count; i++) {
						gm.prefabsList [i].GetComponent<SquareManager> ().onPositionClick += OnReturnPosition;
				}
		}

		private void setButtonImage (int count)
		{
				for (int i = 0; i < count; i++) {
						// Square i gets image "Emotions/emotion" + i, so each image index lines up
						// with the switch in OnReturnPosition.
						gm.prefabsList [i].GetComponent<SquareManager> ().setBackgroundImage ("Emotions/emotion" + i);
				}
		}

		private void OnReturnPosition (int pos)
		{
				string emotionName = string.Empty;
				switch (pos) {
				case 0:
						emotionName = "byebye";
						break;
				case 1:
						emotionName = "chijing";
						break;
				case 2:
						emotionName = "ku";
						break;
				case 3:
						emotionName = "kun";
						break;
				case 4:
						emotionName = "liuhan";
						break;
				case 5:
						emotionName = "shengqi";
						break;
				case 6:
						emotionName = "taoxin";
						break;
				case 7:
						emotionName = "tusheguilian";
						break;
				case 8:
						emotionName = "xieshi";
						break;
				case 9:
						emotionName = "yanjing";
						break;
				case 10:
						emotionName = "yun";
						break;
				case 11:
						emotionName = "zhayan";
						break;
				}
				// The emotion is played locally and also sent, so both sides see it, but only
				// while spawning is enabled.
				if (canCreateEmotion) {
						StartCoroutine (createPlayerFace (emotionName));
						WebSocketMessage.GetInstance ().sendFaceData (emotionName);
				}
		}

		IEnumerator createPlayerFace (string emontionName)
		{
				// x is drawn between minus half the screen width and -130, so the face starts left
				// of centre; y lies between 0 and a quarter of the screen height.
				float pos_x = UnityEngine.Random.Range (-(Screen.width / 2f), -130f);
				float pos_y = UnityEngine.Random.Range (0f, Screen.height / 4f);
				GameObject prefab = Resources.Load<GameObject> ("faceanimation/" + emontionName);
				GameObject go = Instantiate (prefab, new Vector3 (pos_x, pos_y, 0), Quaternion.identity) as GameObject;
				emotions.Add (go);
				// With worldPositionStays false, the coordinates given to Instantiate become the
				// offset from StartGameRoot.
				go.transform.SetParent (emotionZone.transform, false);
				go.GetComponent<RectTransform> ().localPositionTo (0.4f, new Vector3 (pos_x + MOVEDISTANCE, pos_y, 0), false);

				// Timeline: slide for 0.4 s, stay visible until 1 s, fade for 0.6 s, destroy at
				// about 1.6 s.
				yield return new WaitForSeconds (1f);

				go.GetComponent<RawImage> ().CrossFadeAlpha (0f, 0.6f, true);
				yield return new WaitForSeconds (0.6f);
				Destroy (go);
		}

		IEnumerator createEnemyFace (string emontionName)
		{
				float pos_x = UnityEngine.Random.Range (130f, Screen.width / 2f);
				float pos_y = UnityEngine.Random.Range (0f, Screen.height / 4f);
				GameObject prefab = Resources.Load<GameObject> ("faceanimation/" + emontionName);
				// The 180° turn about Y mirrors the enemy face, which starts right of centre and
				// slides left.
				GameObject go = Instantiate (prefab, new Vector3 (pos_x, pos_y, 0), Quaternion.Euler (0, 180f, 0f)) as GameObject;
				emotions.Add (go);
				go.transform.SetParent (emotionZone.transform, false);
				go.GetComponent<RectTransform> ().localPositionTo (0.4f, new Vector3 (pos_x - MOVEDISTANCE, pos_y, 0), false);

				yield return new WaitForSeconds (1f);

				go.GetComponent<RawImage> ().CrossFadeAlpha (0f, 0.6f, true);
				yield return new WaitForSeconds (0.6f);
				Destroy (go);
		}

		private void DestroyEmotions (JsonData data)
		{
				for (int i=0; i<emotions.Count; i++) {
						// Faces already destroyed by their coroutine compare equal to null and are
						// skipped.
						if (emotions [i] != null) {
								Destroy (emotions [i]);
						}
				}
				emotions.Clear ();
		}
}
