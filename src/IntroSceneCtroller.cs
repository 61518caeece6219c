using UnityEngine;



public class IntroSceneCtroller : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        // Positions the main camera and fills the shared screen and UI sizes.
        GlobalGameHelper.SetCamera();


    }

    // Update is called once per frame
    void Update()
    {

    }
}
