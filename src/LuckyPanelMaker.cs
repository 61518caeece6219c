using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Vertical pager: page p sits at y = -p * areaPanelHeight under scrollPanel, so the page in view
/// is scrollPanel.y / areaPanelHeight and dragging up shows later pages. Each page has two layers
/// {items, lines}, filled through DrawPanelsOneAt the first time the page comes into view; pages
/// out of view are switched off. On release the pages settle on a page, moving in game time.
/// </summary>
public class LuckyPanelMaker : MonoBehaviour {

    public Action<int, GameObject[]> DrawPanelsOneAt;
    public int itemTotal;
    public int itemNowId;
    public int areaItemTotal = 1;
    public int areaTotal;
    public float areaPanelHeight = 1536;
    public GameObject mainPanel;
    public GameObject scrollPanel;
    public Color bgColor;
    public bool updateStatus = true;
    public float mouseMoveSpeedNow = 0;
    private List<GameObject[]> panels = new List<GameObject[]>();
    private List<bool> panelsDrawn = new List<bool>();
    private bool mouseIsDown = false;
    private float mouseLastY;
    private float mouseDownPanelY;
    private int pageTargetId = -1;

    public void MakeMe()
    {
        DrawPanelClear();
        areaTotal = Mathf.Max(1, Mathf.CeilToInt(itemTotal / (float)areaItemTotal));
        for (int i = 0; i < areaTotal; i++)
        {
            GameObject mPage = new GameObject("Page" + i, typeof(RectTransform));
            mPage.transform.SetParent(scrollPanel.transform, false);
            mPage.transform.localPosition = new Vector3(0, -i * areaPanelHeight);
            GameObject[] mLayers = new GameObject[] { new GameObject("Items", typeof(RectTransform)), new GameObject("Lines", typeof(RectTransform)) };
            mLayers[0].transform.SetParent(mPage.transform, false);
            mLayers[1].transform.SetParent(mPage.transform, false);
            mPage.SetActive(false);
            panels.Add(mLayers);
            panelsDrawn.Add(false);
        }
        int mPageId = Mathf.Clamp(itemNowId / areaItemTotal, 0, areaTotal - 1);
        scrollPanel.transform.localPosition = new Vector3(0, mPageId * areaPanelHeight);
        mouseMoveSpeedNow = 0;
        pageTargetId = -1;
        DrawPanelsShow();
    }

    public void DrawPanelClear()
    {
        // Old pages go dark at once and are destroyed at the end of the frame.
        foreach (GameObject[] mLayers in panels)
        {
            GameObject mPage = mLayers[0].transform.parent.gameObject;
            mPage.SetActive(false);
            Destroy(mPage);
        }
        panels.Clear();
        panelsDrawn.Clear();
    }

    /// <summary>
    /// Moves the pages by dy (positive shows later pages), kept within the first and last page.
    /// </summary>
    public void DrawPanelMove(float mDy)
    {
        DrawPanelMoveTo(scrollPanel.transform.localPosition.y + mDy);
    }

    void DrawPanelMoveTo(float mY)
    {
        Vector3 mPos = scrollPanel.transform.localPosition;
        mPos.y = Mathf.Clamp(mY, 0, (areaTotal - 1) * areaPanelHeight);
        scrollPanel.transform.localPosition = mPos;
        DrawPanelsShow();
    }

    void DrawPanelsShow()
    {
        float mY = scrollPanel.transform.localPosition.y;
        for (int i = 0; i < panels.Count; i++)
        {
            bool mShow = Mathf.Abs(i * areaPanelHeight - mY) < areaPanelHeight;
            GameObject mPage = panels[i][0].transform.parent.gameObject;
            if (mPage.activeSelf != mShow) mPage.SetActive(mShow);
            if (mShow && !panelsDrawn[i])
            {
                panelsDrawn[i] = true;
                if (DrawPanelsOneAt != null) DrawPanelsOneAt(i, panels[i]);
            }
        }
    }

    void Update()
    {
        if (panels.Count == 0) return;
        float mY = scrollPanel.transform.localPosition.y;
        if (updateStatus && Input.GetMouseButton(0))
        {
            float mMouseY = Input.mousePosition.y;
            if (!mouseIsDown)
            {
                mouseIsDown = true;
                mouseDownPanelY = mY;
            }
            else
            {
                // Screen pixels to UI units (the UI is 1024 wide).
                DrawPanelMove((mMouseY - mouseLastY) * GlobalGameHelper._uiWidth / Camera.main.pixelWidth);
            }
            mouseLastY = mMouseY;
            mouseMoveSpeedNow = Mathf.Abs(scrollPanel.transform.localPosition.y - mY);
            return;
        }

        // Settle on the nearest page; a drag of a fifth of a page already turns to the next one.
        if (mouseIsDown)
        {
            mouseIsDown = false;
            pageTargetId = Mathf.RoundToInt(mY / areaPanelHeight);
            if (pageTargetId == Mathf.RoundToInt(mouseDownPanelY / areaPanelHeight) && Mathf.Abs(mY - mouseDownPanelY) > areaPanelHeight / 5) pageTargetId += mY > mouseDownPanelY ? 1 : -1;
        }
        float mTargetY = Mathf.Clamp(pageTargetId < 0 ? Mathf.RoundToInt(mY / areaPanelHeight) : pageTargetId, 0, areaTotal - 1) * areaPanelHeight;
        if (mTargetY == mY) pageTargetId = -1;
        float mStep = Mathf.Max(Mathf.Abs(mTargetY - mY) * 8f, 300f) * Time.deltaTime;
        DrawPanelMoveTo(Mathf.MoveTowards(mY, mTargetY, mStep));
        mouseMoveSpeedNow = Mathf.Abs(scrollPanel.transform.localPosition.y - mY);
    }
}
