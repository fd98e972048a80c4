/*
 * Draws live benchmark charts. A camera renders into a 1024x576 texture that is shown on the
 * canvas's RawImage. Each named parameter gets a line chart under the Background child and a text
 * label under the Labels child. Callers add parameters once, then push samples by name through
 * SetValue; an unknown name does nothing, or returns 0 from the getters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

class Benchmark : MonoBehaviour
{
    private List<BenchmarkParameter> parameters;
    public Canvas benchmarkCanvas;
    public Camera benchmarkCamera;
    private RenderTexture renderTexture;

    private void Awake()
    {
        parameters = new List<BenchmarkParameter>();
    }

    private void Start()
    {
        // The texture is built in Start, so benchmarkCamera and benchmarkCanvas must be assigned
        // by then; a depth of 0 gives a texture with no depth buffer.
        renderTexture = new RenderTexture(1024, 576, 0);
        renderTexture.Create();
        benchmarkCamera.targetTexture = renderTexture;
        benchmarkCanvas.GetComponent<RawImage>().texture = renderTexture;
    }

    private void Update()
    {
    }

    public void AddParameter(string name, float minVal, float maxVal, float range, Color color)
    {
        GameObject chartsArea = transform.Find("Background").gameObject;
        float width = chartsArea.GetComponent<SpriteRenderer>().size.x;
        float height = chartsArea.GetComponent<SpriteRenderer>().size.y;

        BenchmarkParameter benchmarkParam = new BenchmarkParameter(name, minVal, maxVal, range, color, width, height);
        benchmarkParam.gameObject.transform.SetParent(chartsArea.transform);
        // The chart's local origin is the bottom-left corner of the centred Background sprite;
        // e.g. a 10x6 sprite puts it at (-5, -3).
        benchmarkParam.gameObject.transform.localPosition = new Vector3(-width / 2, -height / 2);
        parameters.Add(benchmarkParam);

        GameObject labelsArea = transform.Find("Labels").gameObject;
        width = labelsArea.GetComponent<SpriteRenderer>().size.x;
        height = labelsArea.GetComponent<SpriteRenderer>().size.y;

        benchmarkParam.labelGameObject.transform.SetParent(labelsArea.transform);
        Vector3 position = Vector3.zero;

        // The loop leaves the label at the position for i = Count - 1, so each new label sits one
        // unit below the previous one, starting at the top-left of the Labels sprite.
        for (int i = 0; i < parameters.Count; i++)
        {
            position.x = -width / 2;
            position.y = height / 2 - 1f * i;

            benchmarkParam.labelGameObject.transform.localPosition = position;
        }
    }

    public void SetValue(string name, float val)
    {
        BenchmarkParameter benchmarkParam = FindParameterByName(name);
        if (benchmarkParam != null)
        {
            benchmarkParam.SetNextValue(val);
        }
    }

    public float GetMaxValue(string name)
    {
        BenchmarkParameter benchmarkParam = FindParameterByName(name);
        if (benchmarkParam != null)
        {
            return benchmarkParam.MaximumValue;
        }
        return 0;
    }

    public float GetMinValue(string name)
    {
        BenchmarkParameter benchmarkParam = FindParameterByName(name);
        if (benchmarkParam != null)
        {
            return benchmarkParam.MinimumValue;
        }
        return 0;
    }

    public float GetAverageValue(string name)
    {
        BenchmarkParameter benchmarkParam = FindParameterByName(name);
        if (benchmarkParam != null)
        {
            return benchmarkParam.AverageValue;
        }
        return 0;
    }

    public BenchmarkParameter GetParameterByName(string name)
    {
        return FindParameterByName(name);
    }

    public void Reset()
    {
        foreach (BenchmarkParameter param in parameters)
        {
            param.Reset();
        }
    }

    /// <summary>
    /// Returns the first parameter whose name matches by a case-sensitive String.Compare, so a
    /// later parameter added with the same name is never found.
    /// </summary>
    private BenchmarkParameter FindParameterByName(string name)
    {
        foreach (BenchmarkParameter param in parameters)
        {
            if (String.Compare(param.Name, name) == 0)
            {
                return param;
            }
        }
        return null;
    }
}
