/*
 * Holds one benchmark series. The constructor builds a LineRenderer chart and a TextMesh label on
 * the benchmark layer. SetNextValue records up to range samples, tracks their minimum and maximum,
 * and plots each sample as the next point of the line. Reset clears the samples and statistics so
 * the series can be refilled from the left edge.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

class BenchmarkParameter
{
    private string name;

    private Color chartColor;
    private float minValue;
    private float maxValue;
    private float range;
    private float minimumValue;
    private float maximumValue;
    private int index;
    private float chartXStep;
    private float width;
    private float height;

    private LineRenderer lineRenderer;
    private TextMesh labelTextMesh;
    private GameObject _labelGameObject;
    private GameObject _gameObject;

    private List<float> values;

    public BenchmarkParameter(string _name, float _minValue, float _maxValue, float _range, Color _color, float _width, float _height)
    {
        name = _name;
        chartColor = _color;
        minValue = _minValue;
        maxValue = _maxValue;
        range = _range;
        index = 0;
        width = _width;
        height = _height;
        // Spaces the points so that range samples span the whole chart width; e.g. width 12 with
        // range 60 gives 0.2 units per sample.
        chartXStep = width / range;

        _gameObject = new GameObject(name);
        lineRenderer = gameObject.AddComponent<LineRenderer>();
        lineRenderer.startColor = chartColor;
        lineRenderer.endColor = chartColor;
        lineRenderer.startWidth = 0.1f;
        lineRenderer.endWidth = 0.1f;
        lineRenderer.positionCount = (int)range;
        lineRenderer.material = new Material(Shader.Find("Sprites/Default"));
        lineRenderer.useWorldSpace = false;
        lineRenderer.numCornerVertices = 5;
        lineRenderer.receiveShadows = false;
        lineRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        _gameObject.layer = LayerMask.NameToLayer("benchmark");

        values = new List<float>(lineRenderer.positionCount);

        // These extremes make the first sample become both minimum and maximum; until a sample
        // arrives, MinimumValue and MaximumValue report them.
        minimumValue = float.MaxValue;
        maximumValue = float.MinValue;

        _labelGameObject = new GameObject(name + "label");
        labelTextMesh = labelGameObject.AddComponent<TextMesh>();
        labelTextMesh.transform.position = Vector3.zero;
        labelTextMesh.color = chartColor;
        labelTextMesh.fontSize = 60;
        labelTextMesh.characterSize = 0.2f;
        _labelGameObject.layer = LayerMask.NameToLayer("benchmark");
    }

    public string Name
    {
        get { return name; }
        private set { }
    }

    public Color ChartColor
    {
        get { return chartColor; }
        private set { }
    }

    public float MinValue
    {
        get { return minValue; }
        private set { }
    }

    public float MaxValue
    {
        get { return maxValue; }
        private set { }
    }

    public float Range
    {
        get { return range; }
        private set { }
    }

    public float MinimumValue
    {
        get { return minimumValue; }
        private set { }
    }

    public float MaximumValue
    {
        get { return maximumValue; }
        private set { }
    }

    public float AverageValue
    {
        get
        {
            float val = 0;

            foreach (float num in values)
            {
                val += num;
            }

            // With no samples this is 0 divided by 0, which yields NaN for floats.
            val = val / values.Count;
            return val;
        }

        private set { }
    }

    public GameObject labelGameObject
    {
        get { return _labelGameObject; }
        private set { }
    }

    public GameObject gameObject
    {
        get { return _gameObject; }
        private set { }
    }

    public void SetNextValue(float val)
    {
        // Once range samples are plotted, further values are dropped until Reset.
        if (index >= range)
        {
            return;
        }

        values.Add(val);
        if (val < minimumValue)
        {
            minimumValue = val;
        }
        if (val > maximumValue)
        {
            maximumValue = val;
        }

        // The value is divided by the span maxValue - minValue without subtracting minValue; e.g.
        // 40 fps on the 0 to 80 chart gives 0.5, so the point sits at half the chart height.
        float chartY = val / (maxValue - minValue);

        Vector3 pos = lineRenderer.GetPosition(index);
        {
            pos.x = index * chartXStep;
            pos.y = height * chartY;
        }

        // Every point not yet plotted is moved onto the newest one, so the line ends at the latest
        // sample instead of running on to leftover positions.
        for (int i = index; i < lineRenderer.positionCount; i++)
        {
            lineRenderer.SetPosition(i, pos);
        }

        index++;
        labelTextMesh.text = string.Format(name + ": {0:F2}", val);
    }

    /// <summary>
    /// Line positions are not cleared here; they are overwritten as new samples arrive, because
    /// each SetNextValue rewrites every point from index onward.
    /// </summary>
    public void Reset()
    {
        index = 0;
        minimumValue = float.MaxValue;
        maximumValue = float.MinValue;
        values.Clear();
    }
}
