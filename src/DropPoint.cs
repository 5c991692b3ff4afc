/*
 * Spawn point for a single pickup inside a map chip. InstantiateItem creates the prefab for
 * itemType as a child, inactive unless forceWake is set. WakeItem, AbsoluteWakeUp and SleepItem
 * later toggle that child. WakeItem shows it only by chance, based on percentage, while check
 * points are always hidden and tagged at creation.
 */
using System;

using UnityEngine;

using DebugUtil;

public class DropPoint : MonoBehaviour
{
    public enum ItemType
    {
        Cheese,
        Toy,
        Heart,
        CheckPoint,
        Random
    }

    public ItemType itemType;
    [Range (0, 100)]
    [SerializeField]
    [Header("出現率")]
    public int percentage = 50; // 出現させる確率

    public int value = 1; // 得点

    public string targetTag = string.Empty;

    [HideInInspector]
    public GameObject itemObject;

    private float getTime;

    /// <summary>
    /// アイテム設定
    /// </summary>
    public void Start()
    {
        // MapChip.Start finds drop points among its children by this tag.
        tag = "ItemDropPoint";
    }

    /// <summary>
    /// 宝箱を作成する
    /// </summary>
    public void InstantiateItem(bool forceWake = false)
    {
        // Nothing is created when the manager returns no prefab for this type.
        var pr = ControllerCenter.gameManager.GetItemPrefab(itemType);
        if (pr != null)
        {
            float yOffset = 0.0f;
            if (itemType == ItemType.Toy)
            {
                yOffset = 1.0f;
            }
            var itemObj = Instantiate(pr, Vector3.zero, Quaternion.identity) as GameObject;
            // Parenting keeps the world position, then localPosition overrides it, so the item
            // sits on the point itself, or 1 unit above it for Toy.
            itemObj.transform.SetParent(transform, true);
            itemObj.transform.localPosition = new Vector3(0f, yOffset, 0f);
            itemObj.gameObject.SetActive(forceWake);
            itemObject = itemObj;

            if (itemType == ItemType.CheckPoint)
            {
                // Check points start hidden even when forceWake is true.
                itemObj.gameObject.SetActive(false);
                itemObj.tag = "CheckPoint";

            }
            else if (itemType == ItemType.Toy && targetTag != string.Empty)
            { // ディスクのときにゴールを設定
                // Toy items with a targetTag pass the tag on to their StageProps component, if
                // they have one.
                var prop = itemObj.GetComponent<StageProps>();
                if (prop != null)
                {
                    prop.SetGoalObjectTag(targetTag);
                }
            }
        }
    }
    /// <summary>
    /// アイテムを配置しているオブジェクトを起こす
    /// </summary>
    public void WakeItem()
    {
        if (itemObject != null)
        {
            float check = UnityEngine.Random.Range(0f, 100f);
            if (check <= percentage)
            {
                itemObject.SetActive(true);
            }
        }
    }
    /// <summary>
    /// アイテム配置オブジェクトをアクティブにする
    /// </summary>
    public void AbsoluteWakeUp()
    {
        if (itemObject != null)
        {
            itemObject.SetActive(true);
        }
    }

    /// <summary>
    /// アイテム配置オブジェクトを寝かす（あんまり意味なし）
    /// </summary>
    public void SleepItem()
    {
        if (itemObject != null)
        {
            itemObject.SetActive(false);
        }
    }

	public void GetYou(){
	}

	public void Release(){
	}
}
