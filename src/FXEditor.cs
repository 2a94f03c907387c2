/*
 * Runs in edit mode as well as play mode. When isTest is ticked, it replaces each child of
 * parent_tr after the first with a new copy of parent_ps at the same local position and rotation,
 * carrying over the start lifetime. Start collects those children once; Update swaps them and
 * clears isTest, so each tick of the box rebuilds them one time.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class FXEditor : MonoBehaviour {

    public ParticleSystem parent_ps;
    public Transform parent_tr;

    public bool isTest;

    List<Transform> listChilds = new List<Transform>();
    List<Transform> listBuffers = new List<Transform>();

    float timer;

	// Use this for initialization
	void Start () 
    {
        int n = parent_tr.childCount;
        // Starts at index 1, so the first child is never replaced.
        for (int i = 1; i < n; i++)
        {
            Transform child = parent_tr.GetChild(i);
            listChilds.Add(child);
        }
	}
	
	// Update is called once per frame
	void Update () 
    {
        timer += Time.deltaTime;

        if (isTest == true)
        {
            listBuffers = listChilds;
            for (int i = 0; i < listChilds.Count;i++ )
            {
                GameObject inst = Instantiate(parent_ps.gameObject);
                inst.transform.parent = parent_tr;
                inst.transform.localPosition = listChilds[i].localPosition;
                inst.transform.localRotation = listChilds[i].localRotation;
                inst.GetComponent<ParticleSystem>().startLifetime = listChilds[i].GetComponent<ParticleSystem>().startLifetime;
                // DestroyImmediate is needed outside play mode, where Destroy can't be used.
                if (Application.isPlaying) Destroy(listChilds[i].gameObject);
                else DestroyImmediate(listChilds[i].gameObject);
                // The list entry now points to the copy, so a later rebuild replaces the copies.
                listChilds[i] = inst.transform;
            }
            isTest = false;
        }
	}
}
