/*
 * Keeps a pool of instances of one source asset in two lists, one for objects in use and one for
 * idle objects, and every method moves entries between them. Init must run before Create or any
 * lookup, because object creation reads the pool data that Init stores. GetObject hands out the
 * first idle entry and instantiates a new one when none is idle. ReturnObject and Retrieve put
 * entries back under this component's transform, inactive. While the component is enabled, Update
 * scans the in-use list at intervals and returns entries that were deactivated or destroyed, or,
 * for particles and sounds, have stopped playing.
 */
using UnityEngine;
using System.Collections.Generic;

public class CPoolElement : MonoBehaviour
{
    /// <summary>
    /// Both lists are serialized, so entries assigned in the Inspector are also treated as pool
    /// members.
    /// </summary>
    [SerializeField]
    private List<Object> _enableList = new List<Object>();
    [SerializeField]
    private List<Object> _disableList = new List<Object>();

    /// <summary>
    /// _accumTime carries leftover frame time from one scan to the next, and _updateTime is the
    /// scan interval in seconds.
    /// </summary>
    private float _accumTime = 0f;
    private float _updateTime = 0.3f;

    private CPoolData _poolData = null;
    /// <summary>
    /// Chooses which scan Update runs; Init sets it.
    /// </summary>
    private eObjectType _objectType = eObjectType.GameObject;

    #region Function
    public void Init(eObjectType objectType, CPoolData poolData)        // PoolList에서 처음에 생성할 때 Element 초기화 함수
    {
        // Holds a reference to the given data, not a copy, so later changes to its size or source
        // take effect at the next Create.
        _poolData = poolData;
        _objectType = objectType;
    }

    /// <summary>
    /// Destroys what both lists held before, so calling this twice leaves no instance of the first
    /// batch behind.
    /// </summary>
    public void Create()            // Runtime 상에서, 게임 시작 전 data size에 맞게 미리 객체 생성
    {
        Clear();
        // With _size 0 the pool starts empty and fills only as GetObject asks for objects.
        for (int index = 0; index < _poolData._size; index++)
        {
            _disableList.Add(CreateObject());
        }
    }

    public void Clear()             // Runtime 상에서, 게임이 끝난 후 객체 destroy
    {
        // Unity defers Destroy to the end of the frame, so the objects still exist until then, but
        // the lists are emptied right away.
        for (int index = 0; index < _enableList.Count; index++)
        {
            Destroy(_enableList[index]);
        }

        for (int index = 0; index < _disableList.Count; index++)
        {
            Destroy(_disableList[index]);
        }

        _enableList.Clear();
        _disableList.Clear();
    }

    public void Retrieve()          // 사용 중인 모든 객체를 비활성화하여 회수
    {
        for (int index = 0; index < _enableList.Count; index++)
        {
            // The is-check runs first, and != null then uses Unity's overloaded equality, which
            // skips destroyed objects; those, and non-GameObject assets, are still moved to the
            // idle list without being reset.
            if (_enableList[index] is GameObject && _enableList[index] != null)
            {
                GameObject go = (GameObject)_enableList[index];

                // Reparenting under this component undoes any parent that GetObject set, and
                // zeroing the local position places the object at this node's origin.
                go.transform.SetParent(this.transform);
                go.transform.localPosition = Vector3.zero;
                go.SetActive(false);
            }
            // No duplicate check is made here, unlike in ReturnObject.
            _disableList.Add(_enableList[index]);
        }
        _enableList.Clear();
    }

    public Object GetObject(Vector3 position, Transform parent)        // Object object를 가져오기!
    {
        // FindObject instantiates before reading when the idle list is empty, so the pool grows
        // past _size on demand; e.g. with _size 3 and all three objects in use, a fourth call
        // creates a fourth instance.
        Object obj = FindObject();

        if (obj is GameObject)
        {
            GameObject go = (GameObject)obj;
            go.SetActive(true);

            // With a null parent the object keeps its current parent.
            if (parent != null)
                go.transform.SetParent(parent);

            // Set after reparenting and in world space, so the new parent does not offset it.
            go.transform.position = position;
        }

        // Remove takes out the first matching entry, which is the front slot that FindObject read.
        _disableList.Remove(obj);
        _enableList.Add(obj);

        return obj;
    }

    public void ReturnObject(Object obj)        // 사용 끝난 object를 수집하는 경우, 이 함수 불러오기!
    {
        // Same reset as Retrieve; the Contains check keeps an object from appearing twice in the
        // idle list if it is returned twice.
        if (obj is GameObject && obj != null)
        {
            GameObject go = (GameObject)obj;
            go.transform.SetParent(this.transform);
            go.transform.localPosition = Vector3.zero;
            go.SetActive(false);
        }

        _enableList.Remove(obj);

        if (!_disableList.Contains(obj))
            _disableList.Add(obj); 
    }

    /// <summary>
    /// Chosen when the argument's static type is GameObject; its transform is used directly, so the
    /// argument must be a live GameObject.
    /// </summary>
    public void ReturnObject(GameObject go)
    {
        go.transform.SetParent(this.transform);
        go.transform.localPosition = Vector3.zero;
        go.SetActive(false);

        _enableList.Remove(go);

        if (!_disableList.Contains(go))
            _disableList.Add(go);
    }

    /// <summary>
    /// Returns the live list, not a copy, so changes the caller makes alter the pool.
    /// </summary>
    public List<Object> GetEnableList()
    {
        return _enableList;
    }

    public List<Object> GetDisableList()
    {
        return _disableList;
    }
    #endregion
    #region Unity_Function
    void Update()       // Element는 Update 함수를 기본적으로 호출.
    {
        // Runs at most one scan per frame and subtracts one interval, keeping the remainder; with
        // 0.5-second frames the leftover grows to about 0.2, 0.4, 0.6, so a scan still runs every
        // frame.
        _accumTime += Time.deltaTime;
        if (_accumTime < _updateTime)
        {
            return;
        }

        switch (_objectType)
        {
            case eObjectType.GameObject:
                UpdateGameObject();
                break;
            // Object pools have no scan, so their entries come back only through ReturnObject or
            // Retrieve.
            case eObjectType.Object:
                UpdateObject();
                break;
            case eObjectType.Particle:
                UpdateParticle();
                break;
            case eObjectType.Sound:
                UpdateSound();
                break;
        }

        _accumTime -= _updateTime;
    }

    /// <summary>
    /// Returning an item removes it from _enableList, so index steps back to check the entry that
    /// slides into its slot.
    /// </summary>
    private void UpdateGameObject()         // (특정 시간마다) _enableList의 각각 object들을 조사해 unactive한 객체는 _disableList로 이전!
    {
        GameObject retItem = null;
        for (int index = 0; index < _enableList.Count; index++)
        {
            // An entry that is not a GameObject ends the whole scan for this tick, and the entries
            // after it go unchecked.
            if (!(_enableList[index] is GameObject))
            {
                Debug.LogError(_enableList[index].name + "is not GameObject.");
                break;
            }

            retItem = (GameObject)_enableList[index];
            // Unity's == treats a destroyed object as null, so destroyed entries are returned too;
            // activeInHierarchy also catches objects whose parent was deactivated.
            if (retItem == null || !retItem.activeInHierarchy)
            {
                // Passing the entry typed as Object selects the overload that tolerates a
                // destroyed object.
                ReturnObject(_enableList[index]);
                index--;
            }
        }
    }
    private void UpdateObject()
    {

    }
    private void UpdateParticle()       // Particle들을 위한 method로 loop option을 체크하여 명시.
    {
        GameObject retItem = null;
        ParticleSystem particle;
        for (int index = 0; index < _enableList.Count; index++)
        {
            if (!(_enableList[index] is GameObject))
            {
                Debug.LogError(_enableList[index].name + "is not GameObject.");
                break;
            }

            retItem = (GameObject)_enableList[index];
            if (retItem == null || !retItem.activeInHierarchy)      // active가 아니면 object를 disable list로 이전.
            {
                ReturnObject(_enableList[index]);
                // The step back and continue make the entry that slid into this slot the next one
                // checked, and keep the component lookup from running on a returned item.
                index--;
                continue;
            }

            // Each entry must carry a ParticleSystem on its root object; a missing or looping
            // system logs an error and ends the scan, since a looping system keeps playing until
            // it is stopped.
            particle = retItem.GetComponent<ParticleSystem>();
            if (particle == null)
            {
                Debug.LogError(_enableList[index].name + "is not ParticleSystem.");
                break;
            }
            else if (particle.loop == true)     // Particle loop option body check!
            {
                Debug.LogError("Particle is not collected by script. check loop option.");
                break;
            }

            // A system that has finished playing is returned; retItem is typed GameObject, so the
            // GameObject overload of ReturnObject runs.
            if (particle.isPlaying == false || retItem.activeInHierarchy == false)
            {
                ReturnObject(retItem);
                index--;
            }
        }
    }
    private void UpdateSound()          // Sound를 위한 method로 loop option을 체크하여 명시.
    {
        GameObject retItem = null;
        AudioSource audioSource;
        for (int index = 0; index < _enableList.Count; index++)
        {
            if (!(_enableList[index] is GameObject))
            {
                Debug.LogError(_enableList[index].name + "is not GameObject.");
                break;
            }

            retItem = (GameObject)_enableList[index];
            if (retItem == null || !retItem.activeInHierarchy)
            {
                ReturnObject(_enableList[index]);
                index--;
                continue;
            }

            // Same flow as UpdateParticle but with an AudioSource on the root object: a finished
            // clip sends the object back, and a looping source logs an error and ends the scan.
            audioSource = retItem.GetComponent<AudioSource>();
            if (audioSource == null)
            {
                Debug.LogError(_enableList[index].name + "is not AudioSource.");
                break;
            }
            else if (audioSource.loop == true)     // Sound loop option body check!
            {
                Debug.LogError("Sound is not collected by script. check loop option!");
                break;
            }

            if (audioSource.isPlaying == false || retItem.activeInHierarchy == false)
            {
                ReturnObject(retItem);
                index--;
            }
        }
    }

    private Object CreateObject()
    {
        // Returns null when no source is set, and callers then store that null in the idle list.
        if (_poolData._src == null)
        {
            Debug.LogError("Can not find prefab : " + _poolData._src);
            return null;
        }

        // Instantiate accepts any Object, but only GameObject clones are renamed, parented and
        // deactivated; other asset copies are returned unchanged.
        Object obj = Object.Instantiate(_poolData._src);
        if (obj is GameObject)
        {
            GameObject go = (GameObject)obj;
            // Copying the source name drops the "(Clone)" suffix that Unity appends.
            go.name = _poolData._src.name;
            go.transform.SetParent(this.transform);
            go.transform.localPosition = Vector3.zero;
            // Deactivated last, so a new instance stays idle and hidden until GetObject activates
            // it.
            go.SetActive(false);
        }

        return obj;
    }

    private Object FindObject()
    {
        if (_disableList.Count <= 0)
        {
            _disableList.Add(CreateObject());
        }

        // Only the front slot is checked: a destroyed entry there compares equal to null and is
        // replaced in place, and destroyed entries further back are replaced when they reach the
        // front.
        if (_disableList[0] == null)
        {
            _disableList[0] = CreateObject();
        }

        return _disableList[0];
    }
    #endregion
}
