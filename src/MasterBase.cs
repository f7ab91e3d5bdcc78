using UnityEngine;

/// <summary>
/// マスターデータ1行分の基底クラス。各列はプロパティとして持ち、MasterTableBaseが読み込み時に設定する
/// </summary>
public class MasterBase
{
}
