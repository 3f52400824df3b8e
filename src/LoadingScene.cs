/*
 * Picks the first scene at start: "Intro" while isShowIntro is false, otherwise "MainGame".
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingScene : MonoBehaviour 
{

	void Start ()
    {
		if(!PlayerInfo.Instance.myData.isShowIntro)
        {
            SceneManager.LoadScene("Intro");
            return;
        }
        SceneManager.LoadScene("MainGame");
    }
	
}
