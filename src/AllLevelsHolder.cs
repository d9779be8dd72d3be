/*
 * Holds a list of serializable level records, each with a display name, scene name, image and
 * bioPointsToUnlock count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AllLevelsHolder : MonoBehaviour
{
    public List<LevelMeta> levels;

    [Serializable]
    public class LevelMeta
    {
        public string name;
        public string sceneName;
        public Sprite image;
        public int bioPointsToUnlock;
    }
}
