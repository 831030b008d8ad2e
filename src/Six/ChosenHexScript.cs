/*
 * Holds two images whose colours GameControllerScript.changeHexColor copies onto the hexagon.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Six
{
    public class ChosenHexScript : MonoBehaviour
    {
        public Image mImgOuter;
        public Image mImgInner;
    }
}
