/*
 * Holds one path cell's height, planar position and an isAdded flag.
 */
using UnityEngine;

public struct TerrainPathCell 
{
    public float heightAtCell;
    public Vector2 position;
    public bool isAdded;
}
