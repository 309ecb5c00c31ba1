using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The road of the level `_Roads`: its centre line as segments SortedCenterFrom[i] to
/// SortedCenterTo[i], in order along the road. Level data that the scene gives.
/// </summary>
public class RoadManager : MonoBehaviour {
	
	public List<Vector3> SortedCenterFrom = new List<Vector3>();
	public List<Vector3> SortedCenterTo = new List<Vector3>();
}
