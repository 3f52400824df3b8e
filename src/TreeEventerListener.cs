/*
 * Gives an object under the Tree public hooks for its circle, quad and saw attacks, each run as a
 * warning-on, hit-on, off sequence on the Tree's public objects. The circle and quad hits also
 * take a splash from ObjectPoolManager at water level below the hit.
 */
using UnityEngine;

public class TreeEventerListener : MonoBehaviour
{
    private Tree myTree;

    private void Awake()
    {
        myTree = GetComponentInParent<Tree>();
    }

    public void CircleWarnOn()
    {
		myTree.circleWarnObj.SetActive(true);
    }
    public void CircleHitOn()
    {
	    // The warning is hidden in the same call that arms the hit.
	    myTree.circleWarnObj.SetActive(false);
		myTree.circleHitObj.gameObject.SetActive(true);
	    // The splash sits at the hit's horizontal position, raised to 0.1 like the other water
	    // markers.
	    Vector3 vec = myTree.circleHitObj.transform.position;
	    vec.y = 0.1f;

	    GameObject obj = null;
	    // Scaled only when the pool hands out a splash.
	    if (ObjectPoolManager.TryGetNextObject("WaterSplash03", vec, Quaternion.Euler(-90, 0, 0), out obj))
		    obj.transform.localScale = Vector3.one * 5.0f;
    }

    public void CircleOff()
    {
	    myTree.circleHitObj.gameObject.SetActive(false);
    }

    public void QuadWarnOn()
    {
		myTree.quadWarnObj.SetActive(true);

    }
    public void QuadHitOn()
    {
		myTree.quadWarnObj.SetActive(false);
		myTree.quadHitObj.gameObject.SetActive(true);
	    Vector3 vec = myTree.quadHitObj.transform.position;
	    vec.y = 0.1f;

	    GameObject obj = null;
	    if (ObjectPoolManager.TryGetNextObject("WaterSplash03", vec, Quaternion.Euler(-90, 0, 0), out obj))
		    obj.transform.localScale = Vector3.one * 5.0f;
    }

    public void QuadOff()
    {
	    myTree.quadHitObj.gameObject.SetActive(false);
    }

    public void SawWarnOn()
    {
		myTree.sawWarnObj.SetActive(true);
    }
    public void SawHitOn()
    {
		// The saw hit spawns no splash.
		myTree.sawWarnObj.SetActive(false);
		myTree.sawHitObj.gameObject.SetActive(true);
		
    }

    public void SawOff()
    {
	    myTree.sawHitObj.gameObject.SetActive(false);
    }
}
