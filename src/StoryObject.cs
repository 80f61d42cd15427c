/*
 * Makes one puzzle object respond to the pointer and forwards every action to its MainGame, which
 * must be set through SetManager before any event arrives. Tag selects the behaviour: 0 picks the
 * object up on click and lets a carried one be dragged, 1 reports a touch, and 3 opens the poster
 * at PosterIndex. Dropping a dragged carried item onto an uncarried object calls StoryHandler with
 * both IDs.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class StoryObject : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IDragHandler, IEndDragHandler, IDropHandler
{
    public GameObject Manager;
    public int MyID;
    //Tag -1代表不在攻略时段 0-拉进库存 1-逃避
    public int Tag = 0;
    private Vector2 offset = new Vector2(0,0);
    public MainGame MyGame;
    private int InventorySlotIndex;
    public int PosterIndex;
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

    public int getSlotIndex(){return InventorySlotIndex;}

    //拖动就是向别人身上丢  库里没有 要拣起来
    private bool IfDrop(){return !MyGame.IsInInventory(MyID);}
    /// <summary>
    /// Drag and pick split Tag 0 objects by whether the object is carried.
    /// </summary>
    private bool IfDrag(){return Tag==0 && MyGame.IsInInventory(MyID);}
    private bool IfPick(){return Tag==0 && !MyGame.IsInInventory(MyID);}
    private bool IfTouch(){return Tag==1;}
    private bool IfCheck(){return Tag==3;}

    public void OnPointerClick(PointerEventData eventData)
    {
        if(IfPick()){
            InventorySlotIndex = MyGame.Catch(MyID);
            Debug.Log("物品"+MyID+"被拾取了");
        }
        else if(IfTouch()){
            MyGame.StoryHandler(-1, MyID);
            Debug.Log("物品"+MyID+"被触碰了");
        }
        else if(IfCheck()){
            MyGame.GoToPoster(PosterIndex);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        Debug.Log("物品是"+gameObject.name);
        Vector2 localPos;
        bool isRect = RectTransformUtility.ScreenPointToLocalPointInRectangle(MyGame.MainCanvas(), eventData.position, MyGame.MainCamera(), out localPos);
        if(isRect)
        {
            // Keeps the grab point: this gap between the object's position and the pointer is
            // added back during the drag, so the object does not jump under the cursor.
            offset = GetComponent<RectTransform>().anchoredPosition-localPos;
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        offset = Vector2.zero;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if(IfDrag()){   //我动的
            // Raycasts are turned off while dragging so the drop lands on the object underneath,
            // whose OnDrop then receives this one.
            GetComponent<CanvasGroup>().blocksRaycasts = false;
            Vector2 localPos;
            bool isRect = RectTransformUtility.ScreenPointToLocalPointInRectangle(MyGame.MainCanvas(), eventData.position, MyGame.MainCamera(), out localPos);
            if(isRect)
            {
                GetComponent<RectTransform>().anchoredPosition = offset + localPos;
            }
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        offset = Vector2.zero;

        // A removed object keeps raycasts off, so it takes no further clicks or drops.
        if(!MyGame.IsKilled(MyID)){
            GetComponent<CanvasGroup>().blocksRaycasts = true;
        }
    }

    public void OnDrop(PointerEventData eventData)
    {
        var obj = eventData.pointerDrag.GetComponent<StoryObject>();
        if(IfDrop() && obj.IfDrag()){   //有东西扔我身上
            // pointerDrag must carry a StoryObject; only a drop of an inventory item (IfDrag) runs
            // a story event.
            Debug.Log("物品"+obj.MyID+"落在了物品"+MyID+"上面");
            MyGame.StoryHandler(obj.MyID, MyID);
        }
    }
}
