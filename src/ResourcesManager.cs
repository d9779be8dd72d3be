/*
 * Player stock and income of people and materials, as floats.
 */
using UnityEngine;

public class ResourcesManager : MonoBehaviour
{
    public float people;
    public float materials;
    public float peopleIncome;
    public float materialsIncome;
}
