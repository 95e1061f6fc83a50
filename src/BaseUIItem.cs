using UnityEngine;

/// <summary>
/// Base of list rows that a screen clones and fills.
/// </summary>
public class BaseUIItem : MonoBehaviour
{
}
