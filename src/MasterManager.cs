using UnityEngine;

/// <summary>
/// Base of the master data managers; each one loads its table in Awake.
/// </summary>
public class MasterManager : MonoBehaviour
{
}
