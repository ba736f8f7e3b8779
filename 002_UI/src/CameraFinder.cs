/*
 * Points this Canvas at the main camera and destroys the assigned DisposeCamera's object when the
 * two cameras differ.
 */
using UnityEngine;

public class CameraFinder : MonoBehaviour
{
	public Camera DisposeCamera;
	
	private Canvas _canvas;
	
	// Use this for initialization
	void Start ()
	{
		_canvas = GetComponent<Canvas>();
		
		if (Camera.main != null && DisposeCamera != null && !ReferenceEquals(DisposeCamera, Camera.main))
		{
			_canvas.worldCamera = Camera.main;
			Destroy(DisposeCamera.gameObject);
		}
	}
}
