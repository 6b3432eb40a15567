/*
 * Manages a set of pools, one CPoolElement per source asset, each on its own child object and
 * looked up by the source's name. Awake builds elements from the serialized data but does not fill
 * them. Create fills every element, and AddPoolElement registers and fills a new one at run time.
 * Clear, Retrieve and Create pass straight through to each element.
 */
using UnityEngine;
using System.Collections.Generic;

public class CPoolList : MonoBehaviour
{
    /// <summary>
    /// Passed to every element this list builds, so all its pools run the same scan type.
    /// </summary>
    [SerializeField]
    protected eObjectType _objectType = eObjectType.GameObject;

    /// <summary>
    /// Serialized but hidden from the default Inspector; Awake builds the elements from it.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    protected List<CPoolData> _poolDataList = new List<CPoolData>();

    private Transform _transform = null;
    /// <summary>
    /// Keyed by the source asset's name, so two sources with the same name cannot both be
    /// registered: Dictionary.Add throws on the second.
    /// </summary>
    private Dictionary<string, CPoolElement> _poolElementTable = new Dictionary<string, CPoolElement>();

    /// <summary>
    /// Only stored and reported here; nothing in this class branches on it.
    /// </summary>
    private bool _isRuntime = false;

    #region Function
    public void SetAssetType(eObjectType objectType, bool isRuntime)    // asset 속성 지정 for editor data : object type / for runtime data : isRuntme
    {
        // Only affects elements built after this call, because each element copies the type in
        // Init.
        _objectType = objectType;
        _isRuntime = isRuntime;
    }
    public bool IsRuntime()     // isRuntime 프로퍼티 getter
    {
        return _isRuntime;
    }

    public void AddPoolElement(Object obj, int size)    // 리소스를 pool에 추가하고 객체를 미리 생성
    {
        CPoolData poolData = new CPoolData();
        poolData._src = obj;
        poolData._size = size;

        string objName = obj.name;

        // _transform is set in Awake, so a call made before Awake parents the new object to
        // nothing, leaving it at the scene root.
        GameObject go = new GameObject(objName + "_Parent");
        go.transform.SetParent(_transform);

        CPoolElement poolElement = go.AddComponent<CPoolElement>();
        poolElement.Init(this._objectType, poolData);
        // Unlike Awake, this fills the new pool at once with size instances.
        poolElement.Create();

        _poolElementTable.Add(objName, poolElement);
        // Also added to the serialized list, so the data list and the table stay in step.
        _poolDataList.Add(poolData);
    }

    public void Create()            // 각 element의 객체를 미리 생성!
    {
        Dictionary<string, CPoolElement>.Enumerator iter = _poolElementTable.GetEnumerator();
        while (iter.MoveNext())
        {
            iter.Current.Value.Create();
        }
    }
    public void Clear()             // Clear를 통해서 pool 안의 모든 element의 객체를 삭제!
    {
        Dictionary<string, CPoolElement>.Enumerator iter = _poolElementTable.GetEnumerator();
        while (iter.MoveNext())
        {
            iter.Current.Value.Clear();
        }
    }

    public void Retrieve()          // 사용 중인 모든 객체 회수
    {
        Dictionary<string, CPoolElement>.Enumerator iter = _poolElementTable.GetEnumerator();
        while (iter.MoveNext())
        {
            iter.Current.Value.Retrieve();
        }   
    }

    public CPoolElement GetPoolElement(string name)
    {
        CPoolElement retPoolElement = null;
        // TryGetValue leaves null when the name is not found, so unknown names return null.
        _poolElementTable.TryGetValue(name, out retPoolElement);

        return retPoolElement;
    }
    #endregion
    #region Unity_Function
    void Awake()        // 초기화.
    {
        _transform = this.transform;

        string name = null;
        GameObject go = null;

        for (int index = 0; index < _poolDataList.Count; index++)
        {
            // Each entry must have a source, because its name is read here and becomes the table
            // key.
            name = _poolDataList[index]._src.name;
            go = new GameObject(name + "_Parent");
            go.transform.SetParent(_transform);

            CPoolElement poolElement = go.AddComponent<CPoolElement>();        // 계층구조 상 보기좋게 임의로 배치
            // Only Init runs here, so the pool stays empty until Create runs or GetObject creates
            // objects on demand.
            poolElement.Init(this._objectType, _poolDataList[index]);

            _poolElementTable.Add(name, poolElement);
        }
    }
    #endregion
}
