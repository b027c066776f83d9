/*
 * Shows a number on a TextMesh drawn in the sorting layer named by name, at order 10.
 */
using UnityEngine;

public class Score : MonoBehaviour {
	public TextMesh txtScore;
	public MeshRenderer mesh;
	public string name = "Effect";
	// Use this for initialization
	void Start () {
		mesh.sortingLayerName = name;
		mesh.sortingOrder = 10;
	}

	public void SetText(int score){
		txtScore.text = score.ToString ();
	}
}
