/*
 * Each time the object is enabled, waits one frame, then sets its MeshFilter to shopMesh if the
 * root object's name contains "UIRoot", otherwise to defaultMesh.
 */
using System.Collections;
using UnityEngine;

public class ShipMeshSwitch : MonoBehaviour
{
	public Mesh shopMesh;
	public Mesh defaultMesh;


    // MonoBehaviour methods
    void OnEnable()
    {
        base.StartCoroutine(this.SwitchCoroutine());
    }


    // Other methods
    private IEnumerator SwitchCoroutine()
    {
        // The root is read one frame after enabling, not during OnEnable itself.
        yield return null;

        if (this.transform.root.name.Contains("UIRoot"))
        {
            this.GetComponent<MeshFilter>().sharedMesh = this.shopMesh;
        }
        else
        {
            this.GetComponent<MeshFilter>().sharedMesh = this.defaultMesh;
        } 
    }
}
