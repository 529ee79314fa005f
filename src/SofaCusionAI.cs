/*
 * Plays the "sofacushion" animation state whenever any collision begins. It needs an Animator on
 * the same GameObject.
 */
using UnityEngine;

public class SofaCusionAI : MonoBehaviour {
	void Start () {
		
	}

	void OnCollisionEnter(Collision collision)
	{
		gameObject.GetComponent<Animator>().Play("sofacushion");
	}
}
