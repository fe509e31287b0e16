using UnityEngine;
 
public class JWaterObject : MonoBehaviour {
	
	public GameObject p_ptcWaterSplash;		//Instantiated at the entering/existing position
	public GameObject p_ptcWaterSplashLoop;
	public AudioClip audip_splashBig;
	public AudioClip audio_underWater;
	public AudioClip audio_waterSplahsLoop;
	
	JWater jWater;
	GameObject ins_ptcWaterSplashLoop;
 
 	void OnTriggerEnter( Collider col ){
 		
		if ( col.gameObject.layer == 4 ){						//Check for water trigger
			jWater = col.GetComponent<JWater>();				//get water block
			rigidbody.useGravity = false;
			rigidbody.drag       = 1;
			
			Instantiate (p_ptcWaterSplash, transform.position, Quaternion.identity );		//out splash particles
			AudioSource.PlayClipAtPoint( audip_splashBig, transform.position, 1 );	//out splash audio
			
			if ( p_ptcWaterSplashLoop ){
				ins_ptcWaterSplashLoop = Instantiate( p_ptcWaterSplashLoop, transform.position+Vector3.up*1.3f, Quaternion.identity ) as GameObject;
				// Parented so the loop follows the object until exit destroys it.
				ins_ptcWaterSplashLoop.transform.parent = transform;
				ins_ptcWaterSplashLoop.transform.eulerAngles = new Vector3( -90, 0, 0 );
			}
			
			if ( gameObject.tag == "Player" )	transform.GetComponentInChildren<Animator>().Play( "JumpFall" );
		}
	}
	
	void OnTriggerStay( Collider col ){
		
		// Only objects that entered through a water-layer trigger are handled.
		if ( jWater == null )	return;
		
		// Deeper than 3m lifts, 1.3m to 3m floats gently, and shallower than 1.3m lets gravity
		// pull back down.
		if ( transform.position.y < jWater.topSurfacePosY-3 ){					//If object is deeper in water surface by 3m
			// Scaling by mass gives every object the same upward acceleration of 3 m/s².
			rigidbody.AddForce( Vector3.up * 3 * rigidbody.mass );//Apply lifing force
			rigidbody.useGravity = false;
			
			if ( audio_waterSplahsLoop && audio.isPlaying ){
				audio.Stop();
				audio.clip = null;
				audio.loop = false;
			}
			
		}else if ( transform.position.y < jWater.topSurfacePosY-1.3f ){			//If player is at water surface
			if ( audio_waterSplahsLoop ){
				if ( !audio.isPlaying ){
					audio.clip = audio_waterSplahsLoop;
					audio.loop = true;
					audio.Play();
				}
				// Lerp clamps t to 0..1, so volume is 1 at 1.3m below the surface and 0 from 2.3m
				// down; at 1.8m it is 0.5.
				audio.volume = Mathf.Lerp(1, 0, jWater.topSurfacePosY-transform.position.y-1.3f );//lerp for sound volume
			}
			rigidbody.AddForce( Vector3.up*0.5f * rigidbody.mass);//Apply floating fact
			rigidbody.useGravity = false;
			
		}else{												
			rigidbody.useGravity = true;
		}
	}
	
	void OnTriggerExit( Collider col ){
		
		if ( jWater && col.gameObject.layer == 4 ){						//Release water block object
			jWater = null;
			rigidbody.useGravity = true;
			rigidbody.drag       = 0;
			
			if ( ins_ptcWaterSplashLoop ){
				Destroy( ins_ptcWaterSplashLoop );
			}
		}
	}
	
	
 
}
