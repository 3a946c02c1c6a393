using UnityEngine;

public class Block : MonoBehaviour
{
    public int Id;
    public int Row;
    public int Coll;

    public Block()
    {

    }

    /// <summary>
    /// Sets tag and name to the prefix, e.g. row 2, coll 3 gives "pre[2,3]", and picks sprite
    /// ImgsBlock[id-1], so ids start at 1.
    /// </summary>
    public void Init(int id,int row,int coll,string pre)
    {
        tag = pre;
        Id = id;
        Row = row;
        Coll = coll;
        name = pre + "[" + row + "," + coll + "]";
        GetComponent<SpriteRenderer>().sprite = ManagerController.Instance.ImgsBlock[id-1];
    }

    /// <summary>
    /// Reactivates the 2x2 square whose top-left is this block; Row+1 and Coll+1 must stay inside
    /// Blocks.
    /// </summary>
    public void Reset()
    {
        ManagerController.Instance.Blocks[this.Row, this.Coll].gameObject.SetActive(true);
        ManagerController.Instance.Blocks[this.Row, this.Coll + 1].gameObject.SetActive(true);
        ManagerController.Instance.Blocks[this.Row + 1, this.Coll + 1].gameObject.SetActive(true);
        ManagerController.Instance.Blocks[this.Row + 1, this.Coll].gameObject.SetActive(true);
    }
}
