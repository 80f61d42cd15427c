/*
 * Runs a room-based item puzzle whose objects are identified by their index in ObjectList.
 * CrtRoomTable gives each object's room, -1 once it is removed, or RoomNum while it is carried,
 * and ExposeTable says whether the object has appeared. StoryObject clicks and drops call Catch,
 * StoryHandler and GoToPoster, and SwitchButton calls SwitchScene; these show, hide or move
 * objects through their CanvasGroups. StoryHandler looks an (A, B) pair up in StoryEvents and
 * StoryBEnd, and hearts are spent on room moves and on gifts to tarID.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;
using DG.Tweening;

public class MainGame : MonoBehaviour
{
    /// <summary>
    /// Room value that marks an object as carried. It must exceed every reachable room, because
    /// UpdateScene only handles objects whose room is below it.
    /// </summary>
    public int RoomNum;
    public GameObject CameraObj;
    public GameObject CanvasObj;
    public GameObject HeartLabel;
    public GameObject PosterHoldPanel;
    public int Capacity = 5;
    public int GridSize = 100;

    public int MarginX = 30;
    public int MarginY = 10;

    /// <summary>
    /// Position in this list is the object ID used by both tables and by the story pairs, so both
    /// tables need an entry for every listed object.
    /// </summary>
    public List<GameObject> ObjectList;
    public List<AudioClip> ClipList;

    public List<GameObject> PosterList;

    public GameObject FButton;
    public GameObject BButton;
    public GameObject EndBackGround;
    public GameObject EndWord;
    public GameObject ExitButton;

    public int HeartNum;
    public int InitRoom;
    /// <summary>
    /// Object ID that receives hearts when touched. A story drop onto it ends the game, with the
    /// dropped object's ID as the ending.
    /// </summary>
    public int tarID;
    public int tarID_1;
    public int tarID_2;
    public int tarID_3;
    private Camera MyMainCamera;
    private RectTransform MyMainCanvas;
    private int GiveHeart;
    public int CrtRoom;
    public int[] CrtRoomTable;
    public bool[] ExposeTable;
    /// <summary>
    /// For each story pair, 0 means object B is removed after the event and 1 means B stays.
    /// </summary>
    private Dictionary<KeyValuePair<int, int>, int> StoryBEnd;
    /// <summary>
    /// The key is (A, B): A is -1 for a touch on B, otherwise the ID of the item dropped on B. The
    /// value lists the IDs to expose.
    /// </summary>
    private Dictionary<KeyValuePair<int, int>, List<int>> StoryEvents;

    private GameObject[] Grid;
    private bool[] GridTake;

    public Camera MainCamera()
    {
        return MyMainCamera;
    }
    public RectTransform MainCanvas()
    {
        return MyMainCanvas;
    }

    public void PlayAudio(int index)
    {
        GetComponent<AudioSource>().PlayOneShot(ClipList[index]);
    }

    public void WifeSay()
    {
        // Integer Range excludes 10, so r is 0 to 9 and each of the two clips is picked for five
        // of the ten values.
        int r = UnityEngine.Random.Range(0, 10);
        if(r>4)
            PlayAudio(1);
        else{
            PlayAudio(2);
        }
    }

    void Start()
    {
        // Camera and canvas are cached first because the objects' pointer handlers read them.
        // Every helper gets this manager before Initialize builds the slots and shows the first
        // room.
        MyMainCamera = CameraObj.GetComponent<Camera>();
        MyMainCanvas = CanvasObj.transform as RectTransform;
        for(int i=0;i<ObjectList.Count;i++){
            ObjectList[i].GetComponent<StoryObject>().SetManager(this.gameObject);
            ObjectList[i].GetComponent<StoryObject>().MyID = i;
        }

        for(int i=0;i<PosterList.Count;i++){
            BlockObject(PosterList[i]);
            Debug.Log("隐藏海报"+i);
        }
        PosterHoldPanel.GetComponent<PosterHolder>().SetManager(this.gameObject);
        BlockObject(PosterHoldPanel);
        Debug.Log("隐藏海报板");
        FButton.GetComponent<SwitchButton>().SetManager(this.gameObject);
        BButton.GetComponent<SwitchButton>().SetManager(this.gameObject);

        Initialize();
    }

    public void Initialize(){
        // Integer step between slot centres. With width 1920, margins 30, GridSize 100 and
        // Capacity 5 it is (1920-60+100)/5 = 392.
        int width = (Screen.width-MarginX*2+GridSize)/Capacity;
        Grid = new GameObject[Capacity];
        GridTake = new bool[Capacity];
        for(int i=0;i<Capacity;i++){
            GridTake[i] = false;
            Grid[i] = new GameObject("Grid"+i);
            Grid[i].transform.SetParent(MyMainCanvas);
            // Coordinates are canvas-local from the centre. On a 1920x1080 screen slot 0 sits at x
            // = -960+30+50 = -880, each later slot 392 further right, all at y = -530.
            Grid[i].transform.localPosition = new Vector3(-(Screen.width)/2
                +MarginX+GridSize/2
                +width*i,-(Screen.height)/2+MarginY, 0);
            var image = Grid[i].AddComponent<Image>();
            var group = Grid[i].AddComponent<CanvasGroup>();

            image.color = new Color32(0, 0, 0, 255);
            image.GetComponent<RectTransform>().sizeDelta = new Vector2(GridSize,GridSize);
            image.GetComponent<RectTransform>().localScale = new Vector3(1,1,1);
            group.blocksRaycasts = false;
        }
        HeartNum = 10;
        GiveHeart = 0;
        CrtRoom = InitRoom;
        StoryBEnd = new Dictionary<KeyValuePair<int, int>, int>();
        StoryEvents = new Dictionary<KeyValuePair<int, int>, List<int>>();
        MakeScene();
        HeartLabel.GetComponent<Text>().text = HeartNum.ToString();
        UpdateScene();
        BlockObject(EndBackGround);
        BlockObject(EndWord);
        BlockObject(ExitButton);
    }

    /// <summary>
    /// Both tables hold one entry per object ID and are rebuilt on each call. Example chain:
    /// touching 2 exposes 3 and keeps 2; dropping 3 on 8 exposes 9, 10 and 11 and removes both 3
    /// and 8.
    /// </summary>
    public void MakeScene(){
        //每个物体初始状态 -1消失/房间号 未暴露/已暴露
        CrtRoomTable = new int[]{2, -1, 0, 0, 1, 1, 1, 1, 0, 0, 
            1, 2, 2, 2, 2, 2, 1, 1, 0, 0, 1, 1, 1, 1, 2, 2, 2, 0, 0, 1,
            1, 2, 0, 1, 2, 0, 1, 2};
        ExposeTable = new bool[]{true, true, true, false, true, false, true, false, true, false,
            false, false, false, false, true, true, true, false, true, false, false, false, true, false, true, false,
            false, true, true, true, true, true, true, true, true, true,
            true, true};


        StoryEvents = new Dictionary<KeyValuePair<int, int>, List<int>>();
        StoryBEnd = new Dictionary<KeyValuePair<int, int>, int>();

        //0 消失
        StoryEvents.Add(new KeyValuePair<int, int>(-1,2),new List<int>(){3});
        StoryBEnd.Add(new KeyValuePair<int, int>(-1,2),1);

        StoryEvents.Add(new KeyValuePair<int, int>(3,8),new List<int>(){9,10,11});
        StoryBEnd.Add(new KeyValuePair<int, int>(3,8),0);

        StoryEvents.Add(new KeyValuePair<int, int>(-1,4),new List<int>(){5});
        StoryBEnd.Add(new KeyValuePair<int, int>(-1,4),1);

        StoryEvents.Add(new KeyValuePair<int, int>(5,6),new List<int>(){7});
        StoryBEnd.Add(new KeyValuePair<int, int>(5,6),0);

        StoryEvents.Add(new KeyValuePair<int, int>(7,11),new List<int>(){12,13});
        StoryBEnd.Add(new KeyValuePair<int, int>(7,11),0);

        StoryEvents.Add(new KeyValuePair<int, int>(-1,14),new List<int>(){15});
        StoryBEnd.Add(new KeyValuePair<int, int>(-1,14),1);

        StoryEvents.Add(new KeyValuePair<int, int>(15,16),new List<int>(){17});
        StoryBEnd.Add(new KeyValuePair<int, int>(15,16),0);

        StoryEvents.Add(new KeyValuePair<int, int>(17,18),new List<int>(){19});
        StoryBEnd.Add(new KeyValuePair<int, int>(17,18),1);

        StoryEvents.Add(new KeyValuePair<int, int>(19,10),new List<int>(){20,21});
        StoryBEnd.Add(new KeyValuePair<int, int>(19,10),0);

        StoryEvents.Add(new KeyValuePair<int, int>(21,22),new List<int>(){23});
        StoryBEnd.Add(new KeyValuePair<int, int>(21,22),0);

        StoryEvents.Add(new KeyValuePair<int, int>(3,24),new List<int>(){25});
        StoryBEnd.Add(new KeyValuePair<int, int>(3,24),0);

        StoryEvents.Add(new KeyValuePair<int, int>(17,25),new List<int>(){26});
        StoryBEnd.Add(new KeyValuePair<int, int>(17,25),0);

        StoryEvents.Add(new KeyValuePair<int, int>(13,0),new List<int>());
        StoryBEnd.Add(new KeyValuePair<int, int>(13,0),0);
        StoryEvents.Add(new KeyValuePair<int, int>(23,0),new List<int>());
        StoryBEnd.Add(new KeyValuePair<int, int>(23,0),0);
        StoryEvents.Add(new KeyValuePair<int, int>(26,0),new List<int>());
        StoryBEnd.Add(new KeyValuePair<int, int>(26,0),0);
    }

    // Update is called once per frame
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Home)){
            Debug.Log("退出游戏");
            Application.Quit();  //运行环境下点击退出，但是运行环境没有效果
        }
    }

    /// <summary>
    /// Each object moves to the end of its parent's child list. The poster goes last, so it is
    /// drawn above the panel when they share a parent.
    /// </summary>
    public void GoToPoster(int pos_ind)
    {
        ActivateObject(PosterHoldPanel);
        ActivateObject(PosterList[pos_ind]);
        MoveObjectToEnd(PosterHoldPanel);
        MoveObjectToEnd(PosterList[pos_ind]);
    }

    public void ClosePoster(){
        BlockObject(PosterHoldPanel);
        for(int i=0;i<PosterList.Count;i++){
            BlockObject(PosterList[i]);
        }
    }

    public bool IsInInventory(int objectID){
        return CrtRoomTable[objectID] == RoomNum;
    }

    public bool IsKilled(int objectID){
        return CrtRoomTable[objectID] == -1;
    }

    public int GetCrtRoom(){
        return CrtRoom;
    }

    /// <summary>
    /// A move costs one heart. With no hearts left the move is refused and the death ending is
    /// shown instead.
    /// </summary>
    public void SwitchScene(int tarRoomID)
    {
        if(HeartNum>0){
            CrtRoom = tarRoomID;
            CosumeHeart();
            PlayAudio(8);
            UpdateScene();
        }
        else{
            Debug.Log("完成死亡结局");
            GoToNormalEnd(-2);
        }
    }

    /// <summary>
    /// With 1 heart, moving to room 0 drops it to 0 and shows the death ending at once. Moving to
    /// room 2 drops it to 0 with no ending, and SwitchScene refuses the next move.
    /// </summary>
    public void CosumeHeart()
    {
        HeartNum-=1;
        HeartLabel.GetComponent<Text>().text = HeartNum.ToString();
        PlayAudio(3);
        if(HeartNum==0 && CrtRoom!=2){
            Debug.Log("完成死亡结局");
            GoToNormalEnd(-2);
        }
    }

    /// <summary>
    /// Objects whose room is RoomNum or above are skipped, so carried items stay visible in every
    /// room. Removed objects (-1) are hidden unless CrtRoom is -1.
    /// </summary>
    public void UpdateScene(){
        for(int i = 0; i < ObjectList.Count; i++){
            if(CrtRoomTable[i] < RoomNum){
                if(ExposeTable[i] && CrtRoomTable[i]==CrtRoom){
                    ActivateObject(ObjectList[i]);
                    Debug.Log("物体"+i+"出现");
                }
                else{
                    BlockObject(ObjectList[i]);
                    Debug.Log("物体"+i+"隐藏");
                }
            }
        }
    }

    /// <summary>
    /// -1 and -2 are fixed endings, and any other ID is compared with tarID_1 to tarID_3. An ID
    /// matching none still shows the overlay with EndWord's text unchanged.
    /// </summary>
    public void GoToNormalEnd(int id){
        ActivateObject(EndBackGround);
        ActivateObject(EndWord);
        ActivateObject(ExitButton);
        MoveObjectToEnd(EndBackGround);
        MoveObjectToEnd(EndWord);
        MoveObjectToEnd(ExitButton);
        if(id == -1){
            Debug.Log("完美结局");
            EndWord.GetComponent<Text>().text = "[1/5]挽留";
        }
        else if(id == -2){
            Debug.Log("死亡结局");
            EndWord.GetComponent<Text>().text = "[2/5]死亡";
        }
        else if(id == tarID_1){
            Debug.Log("爱情结局");
            EndWord.GetComponent<Text>().text = "[3/5]爱";
        }
        else if(id == tarID_2){
            Debug.Log("生活结局");
            EndWord.GetComponent<Text>().text = "[4/5]远行";
        }
        else if(id == tarID_3){
            Debug.Log("事业结局");
            EndWord.GetComponent<Text>().text = "[5/5]使命";
        }
    }

    /// <summary>
    /// Handles a touch (Aid -1) or a drop of item Aid on object Bid. A registered pair exposes its
    /// listed objects and removes objects as StoryBEnd says, while an unregistered drop sends Aid
    /// back to its slot.
    /// </summary>
    public void StoryHandler(int Aid, int Bid)
    {
        //弥补游戏递交心
        if(Aid==-1 && Bid==tarID){
            WifeSay();
            GiveHeart+=1;
            if(GiveHeart>=9){
                Debug.Log("完成完美结局");
                GoToNormalEnd(-1);
            }
            CosumeHeart();
        }
        
        //特定音效
        if(Aid<0 && Bid==11){
            PlayAudio(10);
        }

        var crt_pair = new KeyValuePair<int, int>(Aid, Bid);
        // A pair whose B is carried does not count, so touching a carried object falls to the else
        // branch.
        if(StoryEvents.ContainsKey(crt_pair) && !IsInInventory(Bid)){    //如果可以产生事件&物品不在物品栏中
            if(Aid==3 && Bid==8){
                PlayAudio(9);
            }
            if(Aid==7 && Bid==11){
                PlayAudio(11);
            }
            if(Aid==17 && Bid==18){
                PlayAudio(12);
            }
            if(Aid==19 && Bid==10){
                PlayAudio(13);
            }
            if(Aid==21 && Bid==22){
                PlayAudio(14);
            }
            if(Aid==3 && Bid ==24){
                PlayAudio(15);
            }
            if(Aid<0){
                PlayAudio(6);
            }
            // This needs a registered pair with tarID as B. Aid becomes the ending ID, checked
            // against tarID_1 to tarID_3.
            if(Aid>=0 && Bid==tarID){
                WifeSay();
                Debug.Log("完成弥补任务结局");
                GoToNormalEnd(Aid);
            }
            var event_ls = StoryEvents[crt_pair];
            foreach(var born_id in event_ls){
                Born(born_id);
            }
            if(StoryBEnd[crt_pair]==0){  //消失
                Kill(Bid);
            }
            if(Aid>=0) Kill(Aid);
        }
        else{
            // A failed drop slides the item back to its slot. A failed touch plays clip 5, except
            // for object 11.
            if(Aid>=0) PutBack(Aid);
            else{
                if(Bid!=11) PlayAudio(5);
            }
        }
    }

    /// <summary>
    /// Returns the slot index, or -1 when every slot is taken; in that case the object and its
    /// table entry stay as they were. StoryObject keeps the result as its slot.
    /// </summary>
    public int Catch(int objectID){
        var res = AddInventoryItem(ObjectList[objectID]);
        if(res>=0){
            PlayAudio(4);
            CrtRoomTable[objectID] = RoomNum;
        }
        return res;
    }

    public void PutBack(int objectID){
        var o = ObjectList[objectID];
        if(IsInInventory(objectID)){    //如果在库存中
            var slotIndex = o.GetComponent<StoryObject>().getSlotIndex();
            PlayAudio(7);
            BackToInventory(o, slotIndex);
        }
    }

    /// <summary>
    /// The slot is freed first because IsInInventory reads the room entry that is overwritten next.
    /// The object is then parked at (0, 0) and hidden.
    /// </summary>
    public void Kill(int objectID){
        if(IsInInventory(objectID)){    //如果在库存中
            var slotIndex = ObjectList[objectID].GetComponent<StoryObject>().getSlotIndex();
            GridTake[slotIndex] = false;
        }
        CrtRoomTable[objectID] = -1;

        var rect = ObjectList[objectID].transform as RectTransform;
        rect.anchoredPosition = new Vector2(0, 0);
        BlockObject(ObjectList[objectID]);
    }

    public void Born(int objectID)
    {
        ExposeTable[objectID] = true;
        if(CrtRoomTable[objectID]==CrtRoom){    //该物体处于当前场景中
            ActivateObject(ObjectList[objectID]);
        }
    }

    //用于使物体可视
    public void ActivateObject(GameObject gobject){
        gobject.GetComponent<CanvasGroup>().alpha = 1f;
        gobject.GetComponent<CanvasGroup>().interactable = true;
        gobject.GetComponent<CanvasGroup>().blocksRaycasts = true;
    }
    
    //用于使物体不可视
    public void BlockObject(GameObject gobject){
        gobject.GetComponent<CanvasGroup>().alpha = 0f;
        gobject.GetComponent<CanvasGroup>().interactable = false;
        gobject.GetComponent<CanvasGroup>().blocksRaycasts = false;
    }

    //放置物体库存
    public int AddInventoryItem(GameObject o)
    {
        // Takes the lowest free slot: with slots 0 and 1 taken, the item goes to slot 2.
        int index = -1;
        for(int i=0;i<Grid.Length;i++){
            if(!GridTake[i]){
                index = i;
                break;
            }
        }
        if(index>=0){
            GridTake[index] = true;
            o.transform.DOMove(Grid[index].transform.position, 1);

            // Scales the item so its width fits the slot: a 200-unit-wide item with GridSize 100
            // gets 0.5.
            var scale = (GridSize*1.0f)/o.GetComponent<RectTransform>().rect.width;
            o.transform.DOScale(new Vector3(scale,scale,scale),1);

            MoveObjectToEnd(o);
        }
        return index;
    }

    //放置返回库存位置
    public void BackToInventory(GameObject o, int slotIndex){
        o.transform.DOMove(Grid[slotIndex].transform.position, 1);
    }

    //放置移到子窗口底端
    public void MoveObjectToEnd(GameObject o){
        var last = o.transform.parent.childCount-1;
        o.transform.SetSiblingIndex(last);
    }
}
