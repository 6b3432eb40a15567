/*
 * Shows a hit or kill tally as a row of images, the first Count of them enabled, and hides them
 * all when disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class KillCount : MonoBehaviour
{
    public Image[] _images;
    public int Count
    {
        set
        {
            for (int iLoop = 0; iLoop < _images.Length; iLoop++)
            {
                // E.g. value 2 with four images enables images 0 and 1; a value of 0 or less hides
                // every image.
                if (iLoop < value)
                {
                    _images[iLoop].enabled = true;
                }
                else
                {
                    _images[iLoop].enabled = false;
                }
            }
        }
    }
    void OnDisable()
    {
        for (int iLoop = 0; iLoop < _images.Length; iLoop++)
        {
            _images[iLoop].enabled = false;
        }
    }
}
