using UnityEngine;

public class ParticleController : MonoBehaviour {
	public ParticleSystem ps;
	// Use this for initialization
	void Start () {
		// The "particle" sorting layer must exist; it is applied once, at Start.
		ps.GetComponent<Renderer>().sortingLayerName = "particle";
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
}
