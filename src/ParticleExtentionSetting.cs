/*
 * Each LateUpdate copies the live particles of the attached ParticleSystem into a buffer, sets
 * their rotation axis to axisOfRotation and, while isDeath is set, fades them, then writes them
 * back.
 */
using UnityEngine;

public class ParticleExtentionSetting : MonoBehaviour
{
	public bool isDeath = false;
	public int deathCount = 0;

	private ParticleSystem m_System;
	private ParticleSystem.Particle[] m_Particles;
	public Vector3 axisOfRotation = new Vector3(0,0,0);

	void Start () {
	}

	void LateUpdate () {
		InitializeIfNeeded();
		int numParticlesAlive = m_System.GetParticles(m_Particles);

		// Change only the particles that are alive
		for (int i = 0; i < numParticlesAlive; i++)
		{
			m_Particles[i].axisOfRotation = axisOfRotation;
			// Alpha is 255 minus deathCount, so raising deathCount from 0 to 255 fades particles
			// from opaque white to clear; e.g. a deathCount of 55 gives alpha 200.
			if (isDeath)
				m_Particles[i].color = new Color32(255, 255, 255, (byte)(255-deathCount));
		}
		// Apply the particle changes to the particle system
		m_System.SetParticles(m_Particles, numParticlesAlive);
	}

	void InitializeIfNeeded()
	{
		if (m_System == null)
			m_System = GetComponent<ParticleSystem>();
		if (m_Particles == null || m_Particles.Length < m_System.maxParticles)
			m_Particles = new ParticleSystem.Particle[m_System.maxParticles];
	}
}
