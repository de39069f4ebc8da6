/*
 * Applies v as the time scale every frame and reloads the active scene on every frame Space is
 * held.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ReplayMB : MonoBehaviour {
	[Header("按空格键重播:)")]
	public float v = 1;
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		Time.timeScale = v;
		if(Input.GetKey(KeyCode.Space))
		{
			Replay();
		}
	}

	public void Replay()
	{
		SceneManager.LoadScene(SceneManager.GetActiveScene().name);
	}
}
