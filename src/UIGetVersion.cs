using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIGetVersion : MonoBehaviour
{
    public TextMeshProUGUI versionText;
    // Start is called before the first frame update

    void Start()
    {
        // Reads the version from the build settings each time the object starts.
        Debug.Log("Application Version : " + Application.version);
        versionText.text = "VERSION " + Application.version;
    }


}
