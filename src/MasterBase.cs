using UnityEngine;

/// <summary>
/// One row of master data. Each column is a property that MasterTableBase sets when it loads.
/// </summary>
public class MasterBase
{
}
