/*
 * Draws a vertical gradient behind the UI on a hand-built six-vertex mesh and fades its colors
 * whenever the active campaign changes. Start builds the mesh, subscribes to campaign swaps and
 * runs a first fade. Each fade is a coroutine that rewrites the per-vertex colors every frame for
 * colorMorphDuration seconds. ForceSetColors overrides the campaign colors from then on, and after
 * any fade the object hides itself while the main campaign is active.
 */
using UnityEngine;
using System.Collections;
using Fenlera;

[RequireComponent(typeof(MeshRenderer))]
public class BackgroundVerticalGradient : MonoBehaviour
{
    [SerializeField]
    private float colorMorphDuration;

    [SerializeField]
    private RectTransform uiRectTransform;

    private Mesh mesh;

    private Color[] colors;

    private bool hasForceSetColors;

    void Start()
    {
        Singleton<DataHolder>.Instance.OnCampaignSwapped += SetActiveCampaignColors;

        mesh = GetComponent<MeshFilter>().mesh;

        // Two stacked quads share the middle vertices 1 and 3: the lower one spans y -0.5 to 0 and
        // the upper one spans 0 to 0.5.
        Vector3[] vertices = new Vector3[6];
        int[] triangles = new int[12];

        vertices[0] = new Vector3(-0.5f, -0.5f);
        vertices[1] = new Vector3(0.5f, -0.0f);
        vertices[2] = new Vector3(0.5f, -0.5f);
        vertices[3] = new Vector3(-0.5f, -0.0f);
        vertices[4] = new Vector3(0.5f, 0.5f);
        vertices[5] = new Vector3(-0.5f, 0.5f);

        triangles[0] = 0;
        triangles[1] = 1;
        triangles[2] = 2;

        triangles[3] = 0;
        triangles[4] = 3;
        triangles[5] = 1;

        triangles[6] = 3;
        triangles[7] = 4;
        triangles[8] = 1;

        triangles[9] = 3;
        triangles[10] = 5;
        triangles[11] = 4;

        mesh.vertices = vertices;
        mesh.triangles = triangles;

        // Colors start all zero (transparent black), so the first fade rises from transparent to
        // the campaign colors.
        colors = new Color[mesh.vertices.Length];

        SetActiveCampaignColors();

        // Set the size of the quad to be just a little bit bigger than the actual screen.
        RectTransform meshRectTransform = transform as RectTransform;
        // The mesh spans one unit, so a 1080 by 1920 UI gives a 1242 by 2208 quad.
        meshRectTransform.localScale = uiRectTransform.sizeDelta * 1.15f;
    }

    void OnDestroy()
    {
        if (Singleton<DataHolder>.IsAlive()) Singleton<DataHolder>.Instance.OnCampaignSwapped -= SetActiveCampaignColors;
    }

    private void SetActiveCampaignColors()
    {
        // Once ForceSetColors has run, campaign swaps leave the colors alone.
        if (!hasForceSetColors)
        {
            // Activation comes first because Unity cannot start a coroutine on an inactive object.
            gameObject.SetActive(true);

            var topColor = Singleton<DataHolder>.Instance.ActiveCampaign.GetBackgroundTopColor();
            var bottomColor = Singleton<DataHolder>.Instance.ActiveCampaign.GetBackgroundBottomColor();

            StartCoroutine(AnimateToColors(topColor, bottomColor));
        } 
    }

    public void ForceSetColors(Color top, Color bottom)
    {
        gameObject.SetActive(true);
        StartCoroutine(AnimateToColors(top, bottom));
        hasForceSetColors = true;
    }

    private IEnumerator AnimateToColors(Color newTopColor, Color newBottomColor)
    {
        // Each fade starts from the bottom and top colors now on the mesh, read from vertices 0
        // and 1.
        Color oldTopColor = colors[1];
        Color oldBottomColor = colors[0];
        Color colorTop;
        Color colorBottom;
        float time = 0f;

        while (time < colorMorphDuration)
        {
            time += Time.deltaTime;
            colorTop = Color.Lerp(oldTopColor, newTopColor, time / colorMorphDuration);
            colorBottom = Color.Lerp(oldBottomColor, newBottomColor, time / colorMorphDuration);

            // Vertices 3, 4 and 5 all take the top color, so only the lower half shows a gradient
            // and the upper half is solid.
            colors[0] = colorBottom;
            colors[1] = colorTop;
            colors[2] = colorBottom;
            colors[3] = colorTop;


            colors[4] = colorTop;
            colors[5] = colorTop;


            mesh.colors = colors;

            yield return null;
        }

        if (Singleton<DataHolder>.Instance.ActiveCampaign.IsMain())
        {
            gameObject.SetActive(false);
        }
    }
}
