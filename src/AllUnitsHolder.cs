/*
 * Lists of infantry and vehicle unit prefabs, filled by LevelScene.BuildPools.
 */
using System.Collections.Generic;
using UnityEngine;

public class AllUnitsHolder : MonoBehaviour
{
    public List<GameObject> infantry;
    public List<GameObject> vehicle;
}
