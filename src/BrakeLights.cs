/*
 * Logs setup messages to the Unity console when the component starts, gathering Transforms from
 * this object and its children.
 */
using UnityEngine;

[System.Serializable]
public class BrakeLights : MonoBehaviour
{
	public GameObject[] Target;

	public virtual void Start()
	{
		Debug.Log("----------Setup Lights------------------");
		// The search includes this object's own Transform along with those of active descendants.
		Transform[] children = GetComponentsInChildren(typeof(Transform)) as Transform[];
		Debug.Log("----------child.name------------------");
	}

	public virtual void Update()
	{
	}

	public virtual void Main()
	{
	}
}
