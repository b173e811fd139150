using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ELDETEC;

public class TestWaken : MonoBehaviour
{

    void Awake()
    {
        // Reads a different text file from the game scenes.
        TranslateManager.Instance.Read( "Texts/texts" );
    }

	// Start is called before the first frame update
	void Start()
    {
        // UpdateText.
        TranslateManager.Instance.ApplyAllUIText();
    }
}
