/*
 * Base for table rows. SetShow does nothing unless a subclass overrides it.
 */
using UnityEngine;
using LitJson;
public class Item : MonoBehaviour
{
    public virtual void SetShow(JsonData data)
    {
    }


}
