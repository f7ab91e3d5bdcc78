/*
 * Lazy singleton that keeps a list of mosaic font materials across scene loads. Instance finds an
 * existing component or creates a GameObject carrying one. Awake destroys any object whose
 * component is not the instance and keeps the survivor alive with DontDestroyOnLoad.
 */
using System.Collections.Generic;
using UnityEngine;

public class CommonResourceGetter : MonoBehaviour {
    #region singleton
    private static CommonResourceGetter instance;
    public static CommonResourceGetter Instance{
        get{
            if( instance == null ){
                instance = (CommonResourceGetter)FindObjectOfType(typeof(CommonResourceGetter));

                if( instance == null ){
                    GameObject obj = new GameObject("CommonResourceGetter");
                    instance = obj.AddComponent<CommonResourceGetter>();
                }
            }
            return instance;
        }
    }

    void Awake(){
        if( this != Instance ){
            Destroy(this.gameObject);
            return;
        }
        DontDestroyOnLoad(this.gameObject);
    }
    #endregion singleton

    public List<Material> mosaicFontMaterials = new List<Material>();
}
