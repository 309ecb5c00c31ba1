using UnityEngine;

public class WorldTouch : MonoBehaviour 
{ 
	bool FreeMode = false;
	public bool FailLevelOnTouch = true;

    static bool GetBool(string name)
     {
         if (PlayerPrefs.GetInt(name) == 1) return true;
         
         return false;
     }
     
     /// <summary>
     /// Returns defaultValue only when the key was never saved; any stored value other than 1 reads
     /// as false.
     /// </summary>
     static bool GetBool(string name, bool defaultValue)
     {
         if (PlayerPrefs.HasKey(name)) return GetBool(name);
         return defaultValue;
     }

	void Start () 
	{ 
		FreeMode = GetBool("FreeMode", false);
	} 
	
	/// <summary>
	/// Detaches this object on hitting a Platform-tagged or untagged object, then fails the mission
	/// on _Main unless FreeMode is saved true or FailLevelOnTouch is off.
	/// </summary>
	void OnCollisionEnter(Collision collision)														// Box has been collided somewhere
	{
		if(collision.gameObject.tag == "Platform" || collision.gameObject.tag == "Untagged")		// if Box has been fielded somewhere
		{
			transform.parent = null;
			GameObject MissionObject = GameObject.Find("_Main");
			if(!FreeMode && FailLevelOnTouch && MissionObject != null)
			{
				MissionControl Mission = MissionObject.GetComponent<MissionControl>();
				Mission.FailLevel("Box hit the ground!");
			}
		}
	}
}
