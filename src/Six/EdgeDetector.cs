/*
 * When a colliding object lies more than 450 units left or right of centre, it is removed from the
 * controller's block list and destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Six
{
    /// <summary>
    /// check the dropped obj from screen.
    /// </summary>
    public class EdgeDetector : MonoBehaviour
    {
        public GameControllerScript m_gameController;
        private void OnCollisionEnter2D(Collision2D coll)
        {
            Vector2 localPos = coll.transform.localPosition;
            if(localPos.x > 450 || localPos.x < -450)
            {
                m_gameController.m_blocks.Remove(coll.gameObject.GetComponent<BlockScript>());
                Destroy(coll.gameObject);
            }
        }
    }
}
