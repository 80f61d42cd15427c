using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Clicking the open poster panel closes it and every poster.
/// </summary>
public class PosterHolder : MonoBehaviour, IPointerClickHandler
{
    public GameObject Manager;
    private MainGame MyGame;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void SetManager(GameObject man)
    {
        Manager = man;
        MyGame = Manager.GetComponent<MainGame>();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        MyGame.ClosePoster();
    }
}
