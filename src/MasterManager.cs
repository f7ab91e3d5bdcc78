using UnityEngine;

/// <summary>
/// マスターデータ管理クラスの基底クラス。各マネージャーはAwakeでテーブルを読み込む
/// </summary>
public class MasterManager : MonoBehaviour
{
}
