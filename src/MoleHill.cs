/*
 * A placeable item that, when its fall finishes, spawns the Hill prefab at its position under the
 * active level, fires "Placed" on it and destroys itself. Pointer-downs reach the base class only
 * before placement.
 */
using UnityEngine;

public class MoleHill : PLaceableItem
{

    public GameObject Hill;

    GameObject myHill;
    protected override void FinishFallDown()
    {
        myHill = Instantiate(Hill, transform.position, Quaternion.identity);
        // Parenting to the active level keeps the hill after this item is gone.
        myHill.transform.SetParent(GameManager.Instance.LevelManger.ActiveLevel.transform);
        myHill.GetComponent<Animator>().SetTrigger("Placed");
        // Destroy is deferred to the end of the frame, so base.FinishFallDown still runs on this
        // instance.
        Destroy(gameObject);
        base.FinishFallDown();
    }

    void DestroyAll()
    {
        Destroy(gameObject);
        Destroy(myHill.gameObject);
    }

    public override void CreateItem(ItemUI item)
    {
        GetComponent<Animator>().SetBool("drag", true);
        base.CreateItem(item);
    }

    public override void OnPointerDown(Vector2 position)
    {
        if (!IsPlaced)
            base.OnPointerDown(position);
    }
}
