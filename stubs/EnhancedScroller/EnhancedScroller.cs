// Stand-in for EnhancedScroller (EnhancedUI): a list that asks its delegate for cells and keeps them as its children.
using System.Collections.Generic;
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
    public interface IEnhancedScrollerDelegate
    {
        int GetNumberOfCells(EnhancedScroller scroller);
        float GetCellViewSize(EnhancedScroller scroller, int dataIndex);
        EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex);
    }

    public class EnhancedScrollerCellView : MonoBehaviour
    {
        public string cellIdentifier;
        public int dataIndex;
        public int cellIndex;
    }

    /// <summary>
    /// ReloadData recycles the shown cells, then asks the delegate for each cell and stacks them top
    /// down by their sizes (all cells are shown: nothing is culled by the viewport).
    /// </summary>
    public class EnhancedScroller : MonoBehaviour
    {
        private readonly List<EnhancedScrollerCellView> _active = new List<EnhancedScrollerCellView>();
        private readonly List<EnhancedScrollerCellView> _recycled = new List<EnhancedScrollerCellView>();

        public IEnhancedScrollerDelegate Delegate { get; set; }
        public IReadOnlyList<EnhancedScrollerCellView> ActiveCellViews => _active;

        public void ReloadData()
        {
            foreach (var cell in _active)
            {
                cell.gameObject.SetActive(false);
                _recycled.Add(cell);
            }
            _active.Clear();
            if (Delegate == null) return;

            float offset = 0f;
            int count = Delegate.GetNumberOfCells(this);
            for (int i = 0; i < count; i++)
            {
                var cell = Delegate.GetCellView(this, i, i);
                cell.dataIndex = i;
                cell.cellIndex = i;
                cell.transform.SetParent(transform, false);
                cell.transform.localPosition = new Vector3(0f, -offset, 0f);
                cell.gameObject.SetActive(true);
                _active.Add(cell);
                offset += Delegate.GetCellViewSize(this, i);
            }
        }

        /// <summary>A recycled cell of the prefab's identifier, else a new copy of the prefab.</summary>
        public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
        {
            int index = _recycled.FindIndex(c => c.cellIdentifier == cellPrefab.cellIdentifier);
            if (index < 0) return Instantiate(cellPrefab, transform);
            var cell = _recycled[index];
            _recycled.RemoveAt(index);
            return cell;
        }

        public void ClearAll()
        {
            foreach (var cell in _active) Destroy(cell.gameObject);
            foreach (var cell in _recycled) Destroy(cell.gameObject);
            _active.Clear();
            _recycled.Clear();
        }
    }
}
