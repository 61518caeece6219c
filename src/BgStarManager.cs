/*
 * Keeps one background object alive across scene loads. The first copy becomes the static
 * instance, and a later copy survives only if no object in the shared keep list has its name.
 * Every survivor is added to that list, and Update refills the instance if it was cleared.
 */
using UnityEngine;

public class BgStarManager : MonoBehaviour {

    public static BgStarManager instance;
    private void Awake()
    {
        if (instance)
        {
            if (GlobalHelper.keepObjectList.FindIndex(mObject => mObject.name == this.gameObject.name) == -1)
            {
                DontDestroyOnLoad(this.gameObject);
            }else
            {
                DestroyImmediate(this.gameObject);
                return;
            }
            
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        GlobalHelper.keepObjectList.Add(this.gameObject);
    }

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if (!instance)
        {
            instance = this;
        }
    }
}
