using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

//脚本所使用的命名空间

public class HorizontalScrollSnap : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler, IPointerClickHandler {

	/// <summary>
	/// Pairs an item with the content localPosition at which that item is centred; snapping and
	/// effects compare against this stored position.
	/// </summary>
	public class ScrollSnapItem
	{
        public GameObject objectRef;
        public Vector3 relativePosition;

        public ScrollSnapItem( GameObject reference, Vector3 position )
        {
        	relativePosition = position;
      		objectRef = reference;
        }
    }
	
	//Player has selected another item delegate
	
	public delegate void ItemSelectionDelegate( int itemIndex );
	
	/// <summary>
	/// Empty default handlers let the events be raised without null checks.
	/// </summary>
	public event ItemSelectionDelegate OnItemSelectedByUser = ( int itemIndex ) => {}; 
	
	public delegate void SelectedItemClickedDelegate();
	
	public event SelectedItemClickedDelegate OnSelectedItemClicked = () => {}; 
	
	public delegate void ScrollStartDragDelegate();
	
	public event ScrollStartDragDelegate OnScrollStartDrag = () => {}; 
	
	//item数量
	private int _iItemsCount = 1;
	
    //The lerp.
    public float LerpTime = 7.5f;

    //Minimal Velocity to check after drag.
    public float MinScrollMagnitude = 0.5f;

    //References to the Next and Previews buttons.
    public GameObject NextButton;
    public GameObject PrevButton;

    //FishEye effect properties
    public bool UseFishEyeEffect = true;
    public float FishEyeEffectRadius = 100f;
    public Vector3 FishEyeMagnitude = new Vector3(1.2f, 1.2f, 1f);
    
    //FadeOut effect properties
    public bool UseFadeOutEffect;
    public AnimationCurve FadeEffectCurve;
    public float FadeOutRadius = 500f;

    //References to gameObjects used for padding calculation
    public RectTransform AnchorNodeLeft;
    public RectTransform AnchorNodeRight;
    public RectTransform AnchorPaddingNodeLeft;
    public RectTransform AnchorPaddingNodeRight;
    
    //In memory reference to the scrollbar
	private ScrollRect _scrollRect;

    //in memory reference to the list of items
    private List<ScrollSnapItem> _itemsList;

    //Relative position we wish to lerp towards.
    private Vector3 _lerpTargetPosition;

    //Holds current item as a reference to the item list.
    private int _iCurrentItem;

    //Is the lerp in progress ?
    private bool _bIsLerping;

    //References to the scrollview starting item
    private int _iStartingItem = 0;

    /// <summary>
    /// Stored from offsetMax.x but not read anywhere in this class.
    /// </summary>
    private int _iContainerSize;

    //Do we wanna check for velocity magnitude once the drag has finished ? -> If the magnitude is too high , the lerp does not kick in.
    private bool _bShouldCheckForVelocityAfterDrag = false;
    
	/// <summary>
	/// Set between begin and end drag so a click that ends a drag does not select an item.
	/// </summary>
	private bool _bIsDragInProgress;
	//Reference
    private Transform _scrollViewContent;
    //In Memory Vector Position
    private Vector3 _fishEyeCenterPosition;
    //Memory vector position
    private Vector3 _startPosition = new Vector3();
    //Memory vector scale
    private Vector3 _startingItemScale;
    
   
    //On awake calibrate references,button listeners ...
	private void Awake () {

		//检索滚动矩形组件
        _scrollRect = gameObject.GetComponent<ScrollRect>();
        //获取滚动组件上的内容组件
        _scrollViewContent = _scrollRect.content;

        //设置是否在缓动
        _bIsLerping = false;

        //设置下一个按钮
		if ( NextButton ) {
		    NextButton.GetComponent<Button>().onClick.AddListener(() => {
		        NextItem();
		    });
		}
		//设置前一个按钮
		if ( PrevButton ) {
		    PrevButton.GetComponent<Button>().onClick.AddListener(() => {
		        PreviousItem();
		    });
		}
		//设置鱼眼位置
		_fishEyeCenterPosition = Vector3.zero;
		//设置分辨率
		CalibratePaddingForCurrentResolution(1);
	}
    //校准所有子对象滚动条，添加到item列表
    private void CalibrateForScrollViewItemList()
    {
        //获取子对象数量
        _iItemsCount = _scrollViewContent.childCount;
        //设置滚动条缓动状态
        _bIsLerping = false;
        //清空或创建item列表
        if ( _itemsList != null) {
            _itemsList.Clear();
        }
        else {
            _itemsList = new List<ScrollSnapItem>();
        }

        //循环获取每一个item的组件为滚动条组件，保存到列表中
        if ( _iItemsCount > 0 ) {
            // Each item's snap position is sampled by moving the scroll rect to i/(n-1) and
            // reading back the content position; with 5 items these are 0, 0.25, 0.5, 0.75, 1.
            for (int i = 0; i < _iItemsCount; i++ ) {
                // A single item sits at the start, 0.
                _scrollRect.horizontalNormalizedPosition = _iItemsCount > 1 ? (float)i / (float)( _iItemsCount - 1 ) : 0f;
                _itemsList.Add(new ScrollSnapItem(_scrollViewContent.GetChild(i).gameObject, _scrollViewContent.localPosition));
            }

            // The first child's scale is the base scale the fish-eye effect returns items to.
            _startingItemScale = _scrollViewContent.GetChild(0).localScale;
        }

        //设置滚动条到起始项
        _scrollRect.horizontalNormalizedPosition = _iItemsCount > 1 ? (float)_iStartingItem / (float)( _iItemsCount - 1 ) : 0f;
		//记录容器尺寸
		_iContainerSize = (int)_scrollViewContent.gameObject.GetComponent<RectTransform>().offsetMax.x;
	}

    //Clear Item List
    private void OnDestroy()
	{
        if ( _itemsList != null ) {
            _itemsList.Clear();
        }
	}

    //Update 把每个项目对应到当前效果、鱼眼、淡出的效果上面
    void Update () {
    	//计算每一项的单独鱼眼
		CalculateFishEyeMagnitureOnItems ();
		//计算每一项的淡出
		CalculateFadeOutOnItems ();
		//判断缓动
        if (_bIsLerping) {
			//拖动结束后等待速度降低，再查找最近的item
            if (_bShouldCheckForVelocityAfterDrag) {
                // While the release momentum is above MinScrollMagnitude the snap waits, so a
                // flick can coast before settling.
                if (_scrollRect.velocity.magnitude > MinScrollMagnitude) {
                    return;
                }
                //关闭拖动后的速度检查
                _bShouldCheckForVelocityAfterDrag = false;
                //找到最近的一个position
				_lerpTargetPosition = FindClosestFrom( _scrollViewContent.localPosition , _itemsList , out _iCurrentItem);
				//触发委托
				OnItemSelectedByUser(_iCurrentItem);
            }
            //缓动到目标位置
            _scrollViewContent.localPosition = Vector3.Lerp( _scrollViewContent.localPosition , _lerpTargetPosition,  LerpTime * Time.deltaTime );
            //判断目标位置
            if (Vector3.Distance( _scrollViewContent.localPosition, _lerpTargetPosition ) < 0.005f)
            {
                //停止缓动
                _bIsLerping = false;
            }
        }

		//生成边距按键
		if( Input.GetKeyDown( KeyCode.F2 ) )
		{
			// F2 recalibrates with the default starting item 1, moving the selection there.
			CalibratePaddingForCurrentResolution();
		} 
    }

    //Calculates the magnitude of all items if fisheye mode is enabled.
    private void CalculateFishEyeMagnitureOnItems() {
        if (UseFishEyeEffect && _itemsList != null) {
            float distance = 0f;
            Vector3 calculatedScale;
            foreach (ScrollSnapItem item in _itemsList) {
                // Distance is how far the content is from this item's centred position, so the
                // centred item scores zero.
                distance = Vector3.Distance(_scrollViewContent.localPosition - item.relativePosition, _fishEyeCenterPosition);
                distance = Mathf.Abs(distance);
                if (distance <= FishEyeEffectRadius)
                {
                    // Scale grows linearly toward FishEyeMagnitude as the item nears centre; at
                    // half the radius it is halfway between base scale and magnitude.
                    calculatedScale = Vector3.Lerp(_startingItemScale, FishEyeMagnitude, (FishEyeEffectRadius - distance) / FishEyeEffectRadius);
                } else {
                    calculatedScale = _startingItemScale;
                }
                item.objectRef.transform.localScale = calculatedScale;
            }
        }
    }

    //Calculates the magnitude of all items if fadeout mode is enabled.
    private void CalculateFadeOutOnItems() {
        if ( UseFadeOutEffect && _itemsList != null) {
            float distance = 0f;
            float alpha;
            foreach (ScrollSnapItem item in _itemsList) {
                distance = Vector3.Distance(_scrollViewContent.localPosition - item.relativePosition, _fishEyeCenterPosition);
                distance = Mathf.Abs(distance);
                if (distance <= FadeOutRadius)
                {
                    // Alpha goes from 1 at centre toward 0 at FadeOutRadius through
                    // FadeEffectCurve; every item needs a CanvasGroup when this is on.
                    alpha = Mathf.Lerp(1f, 0f, FadeEffectCurve.Evaluate(distance/FadeOutRadius) );
                } else {
                    alpha = 0f;
                }
                item.objectRef.GetComponent<CanvasGroup>().alpha = alpha;
            }
        }
    }

    //Traverses to the next item on the item list.
    public void NextItem() {
    	//如果当前在next之前，设置缓动。当前的值加1
        if (_iCurrentItem < _iItemsCount - 1 ) {
            _bIsLerping = true;
            // Index is advanced inside the indexer, so the new item is both the target and the
            // reported selection.
            _lerpTargetPosition = _itemsList[ _iCurrentItem += 1 ].relativePosition;
            OnItemSelectedByUser( _iCurrentItem );
        }
    }

    //Traverses to the previous item on the item list.
    public void PreviousItem() {
    	//如果当前存在上一个，设置缓动。当前的值减去1
        if (_iCurrentItem > 0) {
            _bIsLerping = true;
            _lerpTargetPosition = _itemsList [_iCurrentItem -= 1].relativePosition;
            OnItemSelectedByUser( _iCurrentItem );
        }
    }

    //Finds the closest snap position from a point.
    private Vector3 FindClosestFrom(Vector3 start, List<ScrollSnapItem> positions, out int itemIndex) {

        Vector3 returnPosition = Vector3.zero;
        float distance = Mathf.Infinity;
        // Stays -1 and the position stays zero when the item list is empty.
        itemIndex = -1;

        for (int i = 0; i < _itemsList.Count; i++) {
            if (Vector3.Distance(start, _itemsList[i].relativePosition) < distance) {
                distance = Vector3.Distance(start, _itemsList[i].relativePosition);
                returnPosition = _itemsList[i].relativePosition;
                itemIndex = i;
            }
        }

        return returnPosition;
    }

    //Returns the current item index
    public int CurrentItem() {
        return _iCurrentItem ;
    }

    //拖动滚动条
    public void OnBeginDrag(PointerEventData eventData)
	{
        _startPosition = _scrollViewContent.localPosition;

		_bIsDragInProgress = true;
		OnScrollStartDrag();
	}

    //在拖动滚动条的时候
	public void OnDrag(PointerEventData eventData)
	{
		// Any drag motion cancels an ongoing snap so the user's finger wins.
		_bIsLerping = false;
	}

    //拖动结束之后重新找寻中心点
	public void OnEndDrag(PointerEventData eventData)
	{
        // Snapping resumes on release but first waits for momentum to die down in Update.
        _bShouldCheckForVelocityAfterDrag = true;
		_bIsLerping = true;
		_bIsDragInProgress = false;
	}

    //点击
    public void OnPointerClick(PointerEventData eventData)
	{
		//如果点击事件处于拖动状态，返回
		if( _bIsDragInProgress )
		{
			return;
		}
		//点击对象为为空，返回
		if( eventData.pointerPressRaycast.gameObject == null )
		{
			return;
		}
		//找寻点击所在的item索引，
		for (int i = 0; i < _itemsList.Count; ++i)
		{
			//循环遍历每一个item，前往检查被点击对象的父物体是否为Item
			if( CheckRecursivelyIfClickedObjectIsParentedToListItem( eventData.pointerPressRaycast.gameObject , _itemsList[ i ].objectRef ) == true )
			{
				//点击的是当前item，触发点击事件
				if( i == _iCurrentItem )
				{
					OnSelectedItemClicked();
					break;
				}
				//查找到索引，设定缓动开始查找并赋值目标点，执行父类item用户索引的OnItemSelectedByUser
				_lerpTargetPosition = _itemsList[ i ].relativePosition;
				_iCurrentItem = i;
				_bIsLerping = true;
				OnItemSelectedByUser( _iCurrentItem );
				break;
			}
		}
	}

    //检查循环点击是父对象，如果是父对象返回ture
	private bool CheckRecursivelyIfClickedObjectIsParentedToListItem( GameObject obj , GameObject listItemReference )
	{
		// Reaching the root without matching ends the search; the root object itself is never
		// tested.
		if( obj.transform.parent == null )
		{
			return false;
		}
		
		// Climbs to the nearest ItemAvatarControl; if that is not this list item the search stops
		// there rather than climbing further.
		if( obj.GetComponent< ItemAvatarControl >() == null )
		{
			return CheckRecursivelyIfClickedObjectIsParentedToListItem( obj.transform.parent.gameObject , listItemReference );
		}
		else if( obj.gameObject == listItemReference )
		{
			return true;
		}
		
		return false;		
	}

    //设置每个点之间的边距
    public void CalibratePaddingForCurrentResolution( int startingItem = 1 ) {
    	// Without all four anchor nodes nothing is laid out and the item list is never built.
    	if( AnchorPaddingNodeLeft == null || AnchorPaddingNodeRight == null || AnchorNodeLeft == null || AnchorNodeRight == null )
    	{
    		return;
    	}        
        
        //设置Item之间的边距
        _iStartingItem = startingItem;
        _iCurrentItem = _iStartingItem;
		_scrollRect.content.GetComponent<HorizontalLayoutGroup>().padding.left = (int)(AnchorPaddingNodeLeft.transform.localPosition.x - AnchorNodeLeft.transform.localPosition.x);
		_scrollRect.content.GetComponent<HorizontalLayoutGroup>().padding.right = (int)(AnchorNodeRight.transform.localPosition.x - AnchorPaddingNodeRight.transform.localPosition.x);
		// Layout must be rebuilt before sampling snap positions, otherwise the old padding would
		// be recorded.
		LayoutRebuilder.ForceRebuildLayoutImmediate(_scrollRect.content.GetComponent<RectTransform>());
        CalibrateForScrollViewItemList();
    }

	//缓动到指定索引的item
    public void GoToItemUnderIndex( int itemIndex )
	{
		// No range check; an index outside the list throws.
		_lerpTargetPosition = _itemsList[ itemIndex ].relativePosition;
		_iCurrentItem = itemIndex;
		_bIsLerping = true;
		OnItemSelectedByUser( _iCurrentItem );
	}

    //根据索引获取item
    public GameObject GetItemFromIndex( int itemIndex )
	{ 
		// Negative indices are not caught by this check and throw.
		if( itemIndex < _itemsList.Count)
		{
			return _itemsList[ itemIndex ].objectRef;
		}
		
		return null;
	}
}
