/*
 * Shows modal popups one at a time from a queue held by a single static instance. Push creates
 * that instance from a Resources prefab when needed and enqueues the data. Show fills in the
 * texts, rebinds both buttons and lays them out by type. Pop removes the entry on screen and shows
 * the next one, or destroys the popup once the queue is empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;

public class UIPopup : MonoBehaviour
{
    /// <summary>
    /// OK and CANCEL combine as flags; AUTO is the empty set, which the layout code in Show does
    /// not match.
    /// </summary>
    [Flags]
    public enum TYPE
    {
        AUTO = 0,
        OK = 1 << 0,
        CANCEL = 1 << 1,
    }

    public struct Data
    {

        public TYPE type;

        public string title;
        public string text;

        public string ok;
        public string cancel;

        public Func<bool> cbOK;
        public Func<bool> cbCancel;

        public float duration;

    }

    /// <summary>
    /// The single live popup; it is null after the last Pop, so the next Push builds a new one.
    /// </summary>
    protected static UIPopup _instance;

    public Text _title;
    public Text _text;

    public Button _btnOK;
    public Button _btnCancel;

    Text _textOK;
    Text _textCancel;

    TYPE _type;

    /// <summary>
    /// Anchored positions read from the prefab in Awake and reused each time the buttons are
    /// re-anchored.
    /// </summary>
    Vector2 _offsetOK;
    Vector2 _offsetCancel;

    public static string PrefabResourceName = "UI/Prefab/UIPopup";

    Queue<Data> _queues = new Queue<Data>();

    void Awake()
    {

        _instance = this;

        _textOK = _btnOK.GetComponentInChildren<Text>();
        _textCancel = _btnCancel.GetComponentInChildren<Text>();

        _offsetOK = _btnOK.GetComponent<RectTransform>().anchoredPosition;
        _offsetCancel = _btnCancel.GetComponent<RectTransform>().anchoredPosition;

    }

    public static void Push(string title, string text, TYPE type = TYPE.OK | TYPE.CANCEL,
                                                       string ok = "확인", System.Func<bool> cbOK = null,
                                                       string cancel = "취소", System.Func<bool> cbCancel = null)
    {
        // The new copy's Awake also sets _instance and reads the button offsets, either when it is
        // instantiated or when it is activated below.
        if (_instance == null)
        {
            GameObject prefab = Resources.Load<GameObject>(PrefabResourceName);
            if (prefab == null)
            {
                Debug.LogError("UIPopup => no prefab");
                return;
            }
            _instance = Instantiate<GameObject>(prefab).GetComponent<UIPopup>();
            if (_instance != null)
            {
                _instance.gameObject.SetActive(true);
            }
        }

        var data = new Data();
        data.type = type;
        data.title = title;
        data.text = text;
        data.ok = ok;
        data.cancel = cancel;
        data.cbOK = cbOK;
        data.cbCancel = cbCancel;

        // The data joins the queue, whose head is the popup shown; it is shown now only when the
        // queue was empty, otherwise it waits until Pop reaches it.
        if (_instance._queues.Count == 0)
        {
            _instance._queues.Enqueue(data);
            _instance.Show(data);
        }
        else
        {
            _instance._queues.Enqueue(data);
        }
    }

    void Show(Data data)
    {
        if (_title != null)
        {
            _title.text = data.title;
        }

        if (_text != null)
        {
            _text.text = data.text;
        }

        if (_btnOK != null)
        {
            // Old listeners are removed so that a click runs only the callbacks of the data now on
            // screen.
            _btnOK.onClick.RemoveAllListeners();
            _btnOK.onClick.AddListener(() =>
            {
                if (data.cbOK != null)
                {
                    // A callback that returns false keeps this popup open; true, or having no
                    // callback, moves on to the next queued popup.
                    bool isClosable = data.cbOK();
                    if (isClosable)
                    {
                        Pop();
                    }
                }
                else
                {
                    Pop();
                }
            });

            if (_textOK != null)
            {
                _textOK.text = data.ok;
            }
        }

        if (_btnCancel != null)
        {
            _btnCancel.onClick.RemoveAllListeners();
            _btnCancel.onClick.AddListener(() =>
            {
                if (data.cbCancel != null)
                {
                    bool isClosable = data.cbCancel();
                    if (isClosable)
                    {
                        Pop();
                    }
                }
                else
                {
                    Pop();
                }
            });
            if (_textCancel != null)
            {
                _textCancel.text = data.cancel;
            }
        }

        _type = data.type;

        // With both flags, OK goes bottom-right and Cancel bottom-left at their prefab offsets.
        // With OK only, Cancel is hidden and OK is centred horizontally at its original height.
        // CANCEL alone or AUTO matches neither branch, so the buttons keep the layout of the
        // previous popup.
        if ((_type & (TYPE.OK | TYPE.CANCEL)) == (TYPE.OK | TYPE.CANCEL))
        {
            RectTransform trans = _btnOK.GetComponent<RectTransform>();
            trans.SetAnchor(AnchorPresets.BottomRight, (int)_offsetOK.x, (int)_offsetOK.y);

            trans = _btnCancel.GetComponent<RectTransform>();
            trans.SetAnchor(AnchorPresets.BottomLeft, (int)_offsetCancel.x, (int)_offsetCancel.y);

            _btnOK.gameObject.SetActive(true);
            _btnCancel.gameObject.SetActive(true);
        }

        else if ((_type & TYPE.OK) == TYPE.OK)
        {
            _btnCancel.gameObject.SetActive(false);

            RectTransform trans = _btnOK.GetComponent<RectTransform>();
            trans.SetAnchor(AnchorPresets.BottonCenter, 0, (int)_offsetOK.y);

            _btnOK.gameObject.SetActive(true);
        }

        gameObject.SetActive(true);
    }

    public static void Pop()
    {
        if (_instance == null)
        {
            return;
        }

        // Each Pop drops the entry shown and shows the next one; the popup object goes only once
        // none remain.
        if (_instance._queues.Count > 0)
        {
            _instance._queues.Dequeue();
        }

        if (_instance._queues.Count == 0)
        {
            // The object is destroyed at once rather than at the end of the frame.
            DestroyImmediate(_instance.gameObject);
            _instance = null;
        }
        else
        {
            _instance.Show(_instance._queues.Peek());
        }
    }
}
