/*
 * Displays a round counter and a radial fill, both driven by broadcast messages. Roll only stores
 * the fraction, and Update copies it to the image every frame, so the fill always shows the latest
 * value.
 */
using UnityEngine;
using UnityEngine.UI;

using LitJson;

public class CountDownController : MonoBehaviour {

	public Image roundImage;
    public Text roundNumber;

    private float proportion;
    void Awake()
    {
        BroadcastManager.GetInstance().register("CountDownController", "roll", Roll);
        BroadcastManager.GetInstance().register("CountDownController", "setRound", setRound);
    }

    void OnDestroy()
    {
        BroadcastManager.GetInstance().unregister("CountDownController", "roll");
        BroadcastManager.GetInstance().unregister("CountDownController", "setRound");
    }

    void Update()
    {
        roundImage.fillAmount = proportion;
    }

    void Roll(JsonData data)
    {
        if (data != null)
        {
            // Image.fillAmount clamps to 0..1, so a value of 0.25 fills a quarter of the image.
            double o = (double)data["fillAmount"];
            proportion = (float)o;
        }
    }

    void setRound(JsonData data)
    {
        if (data != null)
        {
            string value = data["roundNumber"].ToString();
            roundNumber.text = value;
        }
    }
}
