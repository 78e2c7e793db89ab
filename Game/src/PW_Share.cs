/*
 * Share popup that shows an editable message and a row of share buttons. Each button's sprites are
 * loaded per show, and whether it can be clicked comes from the PlantformManager flags. Edits to
 * the message go back into the popup data, so the callback receives the edited text together with
 * the result index when the window hides.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using LitJson;

public class PW_Share : PopWindow
{

	public GameObject Container;

	public InputField messagetext;

	public Button[] sharebuttons;

	private string keyword;
	private JsonData popdata;


	/// <summary>
	/// The data must contain keyword and message. The method needs at least four entries in
	/// sharebuttons.
	/// </summary>
	public override void SetShow (JsonData data,PopCallback callback)
	{
		this.keyword = data ["keyword"].ToString ();
		this.popdata = data;

		Container.SetActive (true);
		used = true;
		sharebuttons [0].image.sprite = Global.LoadSprite ("Textures/logowechatc");
		sharebuttons [1].image.sprite = Global.LoadSprite ("Textures/logowechatq");
		sharebuttons [2].image.sprite = Global.LoadSprite ("Textures/logotengxunc");
		sharebuttons [3].image.sprite = Global.LoadSprite ("Textures/logoweiboc");

		sharebuttons [0].spriteState.highlightedSprite.name= sharebuttons [0].image.sprite.name;
		sharebuttons [0].spriteState.pressedSprite.name= sharebuttons [0].image.sprite.name;
		sharebuttons [0].spriteState.disabledSprite.name = Global.LoadSprite ("Textures/logowechatg").name;

		sharebuttons [1].spriteState.highlightedSprite .name= sharebuttons [1].image.sprite.name;
		sharebuttons [1].spriteState.pressedSprite.name= sharebuttons [1].image.sprite.name;
		sharebuttons [1].spriteState.disabledSprite.name = Global.LoadSprite ("Textures/logowechatqg").name;

		sharebuttons [2].spriteState.highlightedSprite.name= sharebuttons [2].image.sprite.name;
		sharebuttons [2].spriteState.pressedSprite.name= sharebuttons [2].image.sprite.name;
		sharebuttons [2].spriteState.disabledSprite.name = Global.LoadSprite ("Textures/logotengxung").name;

		messagetext.text = data ["message"].ToString ();

		// The first two buttons follow WechatPlantform and the third follows QQPlantform. The
		// fourth keeps whatever interactable state it already had.
		sharebuttons [0].interactable = PlantformManager.GetInstance ().WechatPlantform;
		sharebuttons [1].interactable = PlantformManager.GetInstance ().WechatPlantform;
		sharebuttons [2].interactable = PlantformManager.GetInstance ().QQPlantform;

		SetPopCallback (callback);
	}

	/// <summary>
	/// Called while the user edits the text. This overwrites the message that will be handed to the
	/// callback.
	/// </summary>
	public void MessageEditor (string msg)
	{
		popdata ["message"] = msg;
	}


	public override void SetHide (int index)
	{
		// The used flag keeps a second hide from calling back again. popdata is replaced before
		// onPop, so a callback that reopens the window keeps its new data.
		if (used) {
			Container.SetActive (false);
			used = false;
			popdata ["result"] = index;
			JsonData d = popdata;
			keyword = String.Empty;
			popdata = new JsonData ();
			onPop (d);
		}
	}

	public override void SetHide ()
	{
		// A hide that does not come from a button, such as the HidePopWin broadcast, reports
		// result 0.
		SetHide (0);
	}

	public override void Choose (int index)
	{
		StopAllCoroutines ();
		SetHide (index);
	}

}
