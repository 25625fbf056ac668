/*
 * A test harness driven by inspector flags. Setting resetMe clears rigidbody motion and turns the
 * ragdoll off; setting launchMe turns the ragdoll on and throws the first child rigidbody with
 * random impulses. Each flag clears itself after it acts, and reset wins when both are set.
 */
using UnityEngine;
using IXTADOR.Core;
using IXTADOR.Core.Audio;
public class RagdollTester : MonoBehaviour {

    public GameObject riderInst, playerDynamic;
    /// <summary>
    /// Maximum impulse sizes for the launch.
    /// </summary>
    public float forceRight = 190.0f, forceUp = 380.0f, forceRound = 100.0f;
    public float CollidedObjectHeight;
    /// <summary>
    /// A value above zero boosts the launch impulses.
    /// </summary>
    public int wheelyActiveState;

    public bool launchMe;
    public bool resetMe;

    public GameObject testSphere;
	// Use this for initialization
	void Start () {
        // Turn off ragdoll
        ActivateRagdoll(false);
	}
	
	// Update is called once per frame
	void Update () {
        if ( resetMe)
        {
            ClearForces();
            ActivateRagdoll(false);
            resetMe = false;
        } else
        {
            if (launchMe)
            {
                Launch();
                launchMe = false;
            }
        }
    }

    void ClearForces()
    {
        Rigidbody[] bodies = playerDynamic.GetComponentsInChildren<Rigidbody>();

        for ( int i=0;i<bodies.Length; ++i)
        {
            bodies[i].gameObject.transform.localPosition = Vector3.zero; 
            bodies[i].velocity = Vector3.zero;
            bodies[i].angularVelocity = Vector3.zero;
        }
    }

    /// <summary>
    /// For each direct child of playerDynamic, disables its Animator while the ragdoll is on, and
    /// toggles only the first child tagged "ragdoll".
    /// </summary>
    void ActivateRagdoll ( bool activate )
    {

        foreach (Transform velo in playerDynamic.transform)
        {
            Animator anim = velo.GetComponent<Animator>();
            if (anim != null)
                anim.enabled = !activate;

            foreach (Transform child in velo )
            {
                if ( child.CompareTag("ragdoll"))
                {
                    child.gameObject.SetActive(activate);
                    break;
                }
            }
        }
    }

    void Launch()
    {
        ActivateRagdoll(true);
        
        float forceVertical = forceUp;
        float forceHorizontal = forceRight;
        // With the defaults, the maximums rise from 380 to 475 vertical and from 190 to 380
        // horizontal.
        if ( wheelyActiveState > 0)
        {
            forceVertical = forceVertical * 1.25f;
            forceHorizontal = forceHorizontal * 2.0f;
        }

        if (playerDynamic != null )
        {

            if ( riderInst != null)
            {
                Vector3 lpos = riderInst.gameObject.transform.localPosition;

                // Starts the body one unit above the height of the collided object.
                lpos.y = CollidedObjectHeight + 1.0f;

                Rigidbody rbody = playerDynamic.GetComponentInChildren<Rigidbody>();
                if (rbody != null)
                {
                    rbody.gameObject.transform.localPosition = lpos;
                    rbody.gameObject.transform.localRotation = riderInst.transform.localRotation;
                    rbody.gameObject.transform.Rotate(UnityEngine.Random.onUnitSphere * 360.0f);
                    // Vertical impulse is 60–100% of its maximum and horizontal 80–100%; with the
                    // defaults, that is 228–380 upward.
                    rbody.AddForce(Vector3.up * UnityEngine.Random.Range(forceVertical * 0.6f, forceVertical), ForceMode.Impulse);
                    rbody.AddForce(Vector3.right * UnityEngine.Random.Range(forceHorizontal * 0.8f, forceHorizontal), ForceMode.Impulse);
                }
            }
        }
        
    }
}
