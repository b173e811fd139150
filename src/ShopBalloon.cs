/*
 * Rocks the object about its z axis by up to 15 degrees, once every two seconds.
 */
using UnityEngine;

public class ShopBalloon : MonoBehaviour 
{
	void Start () 
    {
	
	}
	
	void Update () 
    {
        float z = 15.0f * Mathf.Sin(2.0f * Mathf.PI * Time.time / 2.0f);
        Vector3 eularAngle = transform.eulerAngles;
        eularAngle.z = z;
        transform.eulerAngles = eularAngle;
    }
}
