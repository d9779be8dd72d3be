using UnityEngine;

public class UnitMover : MonoBehaviour
{
}
