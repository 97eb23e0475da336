/*
 * Wraps a ParticleSystem with a one-off burst and with emission on and off toggles; the toggles
 * use the emission module cached in Start.
 */
using UnityEngine;

public class ParticleEvent : MonoBehaviour
{
	private void Start()
	{
		em = particles.emission;
	}

	public void ParticleEmitOnce(int p)
	{
		particles.Emit(p);
	}

	public void ParticleStartEmit()
	{
		em.enabled = true;
	}

	public void ParticleStopEmit()
	{
		em.enabled = false;
	}

	public ParticleSystem particles;

	private ParticleSystem.EmissionModule em;
}
