/*
 * Shows an aiming reticle while the camera looks at a monster. Every 0.1 s a coroutine casts a ray
 * along the camera's forward axis against the Monster layer and shows or hides the second image
 * and the touch prompt. When the ray hits an EnemyAIController, the coroutine waits one more
 * second and then sets that enemy's Targeting flag.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Aim : MonoBehaviour {

    public Image[] _images;
    public Text _touch;
    public GameObject _arrow;

    protected Transform _camTM;
    protected Camera _gameCamera;

    // Use this for initialization
    void Start()
    {

        var gameCameraObject = GameObject.FindGameObjectWithTag("Player");
        _gameCamera = gameCameraObject.GetComponent<Camera>();
        _camTM = _gameCamera.transform;
    }

    void OnEnable()
    {
        StartCoroutine("Targeting");
    }
    void OnDisable()
    {
        StopCoroutine("Targeting");
    }

    IEnumerator Targeting()
    {
        while (true)
        {
            // OnEnable runs before Start, so this first wait also lets Start set _camTM before the
            // ray uses it.
            yield return new WaitForSeconds(0.1f);

            RaycastHit hit;
            if (Physics.Raycast(_camTM.position, _camTM.forward, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("Monster")))
            {
                _images[1].gameObject.SetActive(true);
                _touch.gameObject.SetActive(true);
                _images[1].gameObject.GetComponent<Animation>().Play();

                var ai = hit.collider.GetComponent<EnemyAIController>();
                if (ai != null)
                {
                    yield return new WaitForSeconds(1.0f);

                    if (ai != null)
                    {
                        ai.Targeting = true;
                    }
                }
            }
            else
            {
                _images[1].gameObject.SetActive(false);
                _touch.gameObject.SetActive(false);
            }
            


        }
    }
}
