/*
 * Title screen: the background fades to white over ten seconds, the main view then appears, and
 * the start button loads GameScene.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ClientEnterManager : MonoBehaviour
{
    public Image BackGround;
    public GameObject MainView;
    public Button StartButton;
    // Start is called before the first frame update
    void Start()
    {
        BackGround.DOColor(Color.white, 10f);
        // The delay matches the fade length above, so the main view appears just as the fade ends.
        Invoke("EnableMainView", 10f);
        StartButton.onClick.AddListener(EnterGame);
    }

    void EnableMainView()
    {
        MainView.SetActive(true);
    }

    public void EnterGame()
    {
        SceneManager.UnloadSceneAsync(SceneManager.GetSceneByName(SceneManager.GetActiveScene().name));
        SceneManager.LoadScene("GameScene");
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
