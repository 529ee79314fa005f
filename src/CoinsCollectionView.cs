/*
 * Shows a collection with one cell per coin. SetRarity stores the count and reloads the view, and
 * the view then asks GetNumberOfCells and GetCellView for that many cells, each activated before
 * it is returned. The get-coins handler hides the whole object two seconds later.
 */
using UnityEngine;
using System.Collections;
public class CoinsCollectionView : CollectionViewController
{
	private int CoinsCount = 0;
	private Animator selfAnimator;
	private void Start() {
		selfAnimator = GetComponent<Animator>();
	}

	public override CollectionViewCell GetCellView(CollectionView view, int dataIndex)
	{
		var item = view.GetCellView(GetCell(dataIndex));
		item.gameObject.SetActive(true);
		return item;
	}

	public override int GetNumberOfCells(CollectionView view)
	{
		return CoinsCount;
	}

	public void SetRarity(int _coins)
	{
		CoinsCount = _coins;
		view.ReloadData();
	}

    private void Reset()
    {
        
    }
	private void OnClickButtonGetCoins() {
		StartCoroutine(SelfDisable(2f));
	}

	private IEnumerator SelfDisable(float time2Wait) {
		yield return new WaitForSeconds(time2Wait);
		this.gameObject.SetActive(false) ;
	}
}
