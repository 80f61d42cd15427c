using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// dir is added to the current room; moves outside rooms 0-2 are ignored and cost no heart.
/// </summary>
public class SwitchButton : MonoBehaviour, IPointerClickHandler
{
    public GameObject Manager;
    private MainGame MyGame;
    public int dir;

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
        Debug.Log(dir + "被选中了");
        var target = MyGame.GetCrtRoom() + dir;
        if(target>=0 && target <=2){
            MyGame.SwitchScene(target);
        }
    }
}
