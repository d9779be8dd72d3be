/*
 * Materials for each building display state, assigned as named placeholders by LevelScene.
 */
using UnityEngine;

public class BuildingMaterialHolder : MonoBehaviour
{
    public Material selected;
    public Material exploredAllied;
    public Material unexplored;
    public Material exploredEmpty;
    public Material exploredEnemy;
}
