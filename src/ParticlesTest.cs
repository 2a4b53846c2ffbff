/*
 * Emits particles from the sibling ItemParticles component at this object's local position every
 * half second, in an endless loop started once from Start.
 */
using System.Collections;
using UnityEngine;

public class ParticlesTest : MonoBehaviour {

	ItemParticles itemParticles;
	// Use this for initialization
	void Start () {
		itemParticles = GetComponent<ItemParticles>();
		StartCoroutine(ShootParticles());
	}

	IEnumerator ShootParticles()
	{
		for (;;)
		{
			itemParticles.EmitParticles(transform.localPosition);
			yield return new WaitForSeconds(0.5f);
		}
	}
}
