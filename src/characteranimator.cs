using UnityEngine;

public class characteranimator : MonoBehaviour {
	CharacterController M_Character ;
	Animator animator;
	int i;
	public int weaponST;
	void Start () {
		// The scene must contain an object named Model_Hands when this starts.
		animator = GameObject.Find("Model_Hands").GetComponent<Animator>();
		M_Character= gameObject.GetComponent<CharacterController>();
	}
		
	// Update is called once per frame
	void Update () {
		i--;
		// Moving against the facing direction counts as backward.
		float forward = Vector3.Dot(M_Character.velocity, transform.forward);
		if(M_Character.velocity.magnitude>0 && forward>=0){
			animator.Play("Run");
		}else if( forward<0){
			animator.Play("Walking_back");
		}
	}
}
