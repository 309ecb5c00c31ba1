using UnityEngine;
using System.Collections;

/// <summary>
/// The mission object `_Main`: ends the level (failed or completed), shows messages and the menu,
/// and talks with CarMain through its own transform and name.
/// </summary>
public class MissionControl : MonoBehaviour {
	
	public int MissionType=0; // 3=springboard level
	public bool FailLevelIfWanted=false;
	
	public int MissionStatus=0; // 0=playing,1=failed,2=completed
	public int MenuIndex=0;
	
	public static float MainCameraObjectEulerY=0.0f;
	
	string Message=string.Empty;
	float MessageTime=0.0f;
	GameObject MainCameraObject;
	GameObject WantedWidget;
	
	void Awake () {
		// A level starts with nobody wanted; a police player's CopCar.Start then sets -1.
		CopCar.WantedLevel=0;
		transform.localScale = new Vector3(0.0f,0.0f,1.0f);
	}
	
	public void FailLevel(string reason)
	{
		if (MissionStatus!=0)
			return;
		MissionStatus=1;
		ShowMessage(reason,10);
	}
	
	public void FinalizeLevel()
	{
		if (MissionStatus!=0)
			return;
		MissionStatus=2;
		ShowMessage("Mission completed!",10);
	}
	
	public void ShowMessage(string text, float seconds)
	{
		Message=text;
		MessageTime=seconds;
	}
	
	void Update () {
		// CarMain writes its labels and "Menu" into this object's name; each is taken as a
		// request and the name goes back to `_Main`, by which the others find this object.
		if (gameObject.name!="_Main")
		{
			if (gameObject.name=="Menu")
				MenuIndex = MenuIndex==0 ? 1 : 0;
			else
				ShowMessage(gameObject.name,3);
			gameObject.name="_Main";
		}
		
		// CarMain reads mission status and menu index from the x and y scale.
		transform.localScale = new Vector3(MissionStatus,MenuIndex,1.0f);
		
		if (MainCameraObject==null)
			MainCameraObject=GameObject.Find("_MainCamera");
		if (MainCameraObject!=null)
			MainCameraObjectEulerY=MainCameraObject.transform.eulerAngles.y;
		
		if (WantedWidget==null)
			WantedWidget=GameObject.Find("_Wanted");
		if (WantedWidget!=null)
			WantedWidget.guiTexture.enabled = CopCar.WantedLevel>0;
		
		if (MessageTime>0)
			MessageTime-=Time.deltaTime;
	}
	
	void OnGUI()
	{
		if (MessageTime>0)
			GUI.Label(new Rect(Screen.width*0.3f,Screen.height*0.2f,Screen.width*0.4f,40),Message);
		if (MenuIndex==1)
			GUI.Label(new Rect(Screen.width*0.4f,Screen.height*0.4f,Screen.width*0.2f,40),"MENU");
	}
}
