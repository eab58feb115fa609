// Stand-in for the table view library (Tacticsoft): a vertical list that asks its data source for
// the rows, their heights and their cells, stacks every row's cell top-down in the scroll rect's
// content, and hands the previous cells back to the data source (Recycle) when it reloads.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Tacticsoft
{
    public interface ITableViewDataSource
    {
        int GetNumberOfRowsForTableView(TableView tableView);

        float GetHeightForRowInTableView(TableView tableView, int row);

        TableViewCell GetCellForRowInTableView(TableView tableView, int row);

        void Recycle(TableViewCell cell);
    }

    public class TableViewCell : MonoBehaviour
    {
        public int row { get; set; }

        public Action<int> onClick { get; set; }
    }

    [RequireComponent(typeof(ScrollRect))]
    public class TableView : MonoBehaviour
    {
        private List<TableViewCell> cells = new List<TableViewCell>();

        public ITableViewDataSource dataSource { get; set; }

        // How far the content is scrolled down from the top.
        public float scrollY
        {
            get { return Content.anchoredPosition.y; }
            set { Content.anchoredPosition = new Vector2(Content.anchoredPosition.x, value); }
        }

        // The scroll that puts the row at the top of the view (above) or at its bottom.
        public float GetScrollYForRow(int row, bool above)
        {
            float y = 0f;
            for (int i = 0; i < row; i++) y += dataSource.GetHeightForRowInTableView(this, i);
            if (!above) y -= ((RectTransform)transform).rect.height - dataSource.GetHeightForRowInTableView(this, row);
            return Mathf.Max(0f, y);
        }

        public void ReloadData()
        {
            foreach (TableViewCell old in cells) if (old != null) dataSource.Recycle(old);
            cells.Clear();
            if (dataSource == null) return;
            RectTransform content = Content;
            int rows = dataSource.GetNumberOfRowsForTableView(this);
            float top = 0f;
            for (int row = 0; row < rows; row++)
            {
                float height = dataSource.GetHeightForRowInTableView(this, row);
                TableViewCell cell = dataSource.GetCellForRowInTableView(this, row);
                var rt = (RectTransform)cell.transform;
                rt.SetParent(content, false);
                rt.SetAsLastSibling();
                rt.anchorMin = new Vector2(0f, 1f);
                rt.anchorMax = Vector2.one;
                rt.pivot = new Vector2(0.5f, 1f);
                rt.sizeDelta = new Vector2(0f, height);
                rt.anchoredPosition = new Vector2(0f, -top);
                top += height;
                cells.Add(cell);
            }
            content.sizeDelta = new Vector2(content.sizeDelta.x, top);
        }

        // The scroll rect's content; made (stretched along the top of the view) when there is none.
        private RectTransform Content
        {
            get
            {
                ScrollRect scroll = GetComponent<ScrollRect>();
                if (scroll.content == null)
                {
                    var go = new GameObject("Content");
                    var rt = (RectTransform)go.transform;
                    rt.SetParent(transform, false);
                    rt.anchorMin = new Vector2(0f, 1f);
                    rt.anchorMax = Vector2.one;
                    rt.pivot = new Vector2(0.5f, 1f);
                    rt.sizeDelta = Vector2.zero;
                    scroll.content = rt;
                }
                return scroll.content;
            }
        }
    }
}
