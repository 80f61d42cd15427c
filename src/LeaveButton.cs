using UnityEngine;
using UnityEngine.EventSystems;
/// <summary>
/// Plays the manager's first clip before quitting; Manager must hold a MainGame.
/// </summary>
public class LeaveButton : MonoBehaviour, IPointerClickHandler
{
    public GameObject Manager;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    public void OnPointerClick(PointerEventData eventData)
    {
        Manager.GetComponent<MainGame>().PlayAudio(0);
        Debug.Log("退出游戏");
        // Application.Quit has no effect in the editor, only in a built player.
        Application.Quit();  //运行环境下点击退出，但是运行环境没有效果
    }
}
