/*
 * Removes its own GameObject once timeToDestroy seconds have passed, waiting in a coroutine that
 * Update starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class SelfDestroy : MonoBehaviour {
	public float timeToDestroy;

	void Start () {
		
	}
	
	void Update () {
		StartCoroutine(Destroy());
	}

	IEnumerator Destroy(){
		yield return new WaitForSeconds(timeToDestroy);
		Destroy(this.gameObject);
	}
}
