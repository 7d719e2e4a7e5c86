/*
 * Destroys its own game object as soon as it awakes.
 */
using UnityEngine;

public class AdsBannerDestroy : MonoBehaviour {

    public bool isDestroy = false;

    private void Awake()
    {
        Destroy(gameObject);
    }
}
