/*
 * On scene start, immediately hands control to SceneManager's assessment page.
 */
using UnityEngine;

public class GOTOAssessment : MonoBehaviour
{

    void Start()
    {
        SceneManager.GetInstance().ToAssessmentPage();
    }

}
