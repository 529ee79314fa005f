using UnityEngine;

/// <summary>
/// A cell of a CollectionView.
/// </summary>
public class CollectionViewCell : MonoBehaviour
{
}
