/*
 * Destroys its own GameObject when deleteExplosion is called.
 */
using UnityEngine;

public class Explosion : MonoBehaviour
{
    public void deleteExplosion()
    {
        Destroy(gameObject);
    }
}
