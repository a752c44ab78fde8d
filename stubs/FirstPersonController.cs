// Stand-in for Unity Standard Assets' first-person controller: only its stun timer.
using UnityEngine;

namespace UnityStandardAssets.Characters.FirstPerson
{
	public class FirstPersonController : MonoBehaviour
	{
		public float StunTimer;

		public bool isStunned => Time.time < StunTimer;

		public void Stun(float seconds)
		{
			StunTimer = Time.time + seconds;
		}
	}
}
