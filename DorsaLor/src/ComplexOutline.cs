/*
 * Recognizes a drawn finger gesture by its shape. The touch path is closed into a loop, resampled
 * to 32 evenly spaced points, turned into a chain of edge vectors and correlated with stored
 * template outlines through ComplexMath. Templates load once through Init into the static
 * instance. RetrieveGesture then runs resampling, outline, correlation and selection in that
 * order, each step leaving its result in a field the next one reads. The best normalized score
 * must reach c_maxICFThreshold, or the result is None.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

struct FingerGestureTemplate
{

    bool _readOK;
    public bool m_readOK
    {
        get { return _readOK; }
        private set { _readOK = value; }
    }
    public Vector2[] m_cpxEqOutline;
    public Vector2[] m_cpxEqRevOutline;
    public GameGestures.GestureType m_gestureType;

    /// <summary>
    /// Each point takes four ReadSingle calls: x and y for m_cpxEqOutline, then x and y for
    /// m_cpxEqRevOutline. With the default length of 0 both arrays are empty, yet loading reports
    /// success; too little data makes BinaryReader throw EndOfStreamException.
    /// </summary>
    public bool LoadGestureTemplate(string sPath, GameGestures.GestureType eType, int length = 0)
    {
        TextAsset data_table = Resources.Load(sPath) as TextAsset;
        if (data_table != null)
        {
            Stream stream = new MemoryStream(data_table.bytes);
            if (stream != null)
            {
                BinaryReader reader = new BinaryReader(stream);
                if (reader != null)
                {
                    m_cpxEqOutline = new Vector2[length];
                    m_cpxEqRevOutline = new Vector2[length];
                    float xValue, yValue;
                    for (int i = 0; i < length; i++)
                    {
                        xValue = reader.ReadSingle();
                        yValue = reader.ReadSingle();
                        m_cpxEqOutline[i].x = xValue;
                        m_cpxEqOutline[i].y = yValue;

                        xValue = reader.ReadSingle();
                        yValue = reader.ReadSingle();
                        m_cpxEqRevOutline[i].x = xValue;
                        m_cpxEqRevOutline[i].y = yValue;
                    }
                    m_gestureType = eType;
                    _readOK = true;
                    return true;
                }
            }
        }
        _readOK = false;
        return false;
    }
}

public class ComplexOutline
{
    int SAMPLED_POINTS_NUM = 32;
    int GESTURES_NUM = 1;

    FingerGestureTemplate[] m_aTemplates;

    public List<Vector2> m_SampledPoints;
    private Vector2[] m_cpxOutline;
    private Vector2[] m_icf;
    private float[] m_aMaxICF;

    private string c_sStarPath = "Templates/str";

    public static ComplexOutline m_Instance;

    /// <summary>
    /// Correlation magnitudes lie between 0 and 1, so 0.8 demands a close match;
    /// ComplexMath.MaxFloatIndex reads this field.
    /// </summary>
    public float c_maxICFThreshold = 0.8f;

    public static void Init()
    {
        if (m_Instance == null)
        {
            m_Instance = new ComplexOutline();
            m_Instance.InitTemplates();
        }
    }

    void InitTemplates()
    {
        int templateIndex = 0;
        m_aTemplates = new FingerGestureTemplate[GESTURES_NUM];
        // Calling through the array element works because struct array elements are modified in
        // place; copying the element into a local first would lose the loaded data.
        m_aTemplates[templateIndex++].LoadGestureTemplate(c_sStarPath, GameGestures.GestureType.Star, SAMPLED_POINTS_NUM);
    }

    public GameGestures.GestureType RetrieveGesture(GameGestures.GestureTouch gestureTouch)
    {
        if (gestureTouch == null || gestureTouch.touchPoints == null || gestureTouch.touchPoints.Count == 0)
        {
            return GameGestures.GestureType.None;
        }

        ResamplePoints(gestureTouch);
        CalcOutline();
        if (m_SampledPoints != null)
        {
            m_SampledPoints.Clear();
        }
        CalcMaxICF();

        int maxIndex = ComplexMath.MaxFloatIndex(m_aMaxICF);
        if (maxIndex >= 0 && maxIndex < m_aMaxICF.Length)
        {
            // Slots 0 and 1 hold the first loaded template's two scores, and both mean Star.
            switch (maxIndex)
            {
                case 0:
                case 1:
                    return GameGestures.GestureType.Star;
                default:
                    break;
            }
            return GameGestures.GestureType.None;
        }
        else
        {
            return GameGestures.GestureType.None;
        }
    }

    private float CalcPointsLength(List<Vector2> iniPoints)
    {
        // Length of the closed loop, with the last point joined back to the first; fewer than
        // three points give 0.
        if (iniPoints == null || iniPoints.Count <= 2)
        {
            return 0.0f;
        }

        float pointsLength = 0.0f;
        for (int i = 1; i < iniPoints.Count; ++i)
        {
            pointsLength += Vector2.Distance(iniPoints[i - 1], iniPoints[i]);
        }
        pointsLength += Vector2.Distance(iniPoints[iniPoints.Count - 1], iniPoints[0]);

        return pointsLength;
    }
    private void ResamplePoints(GameGestures.GestureTouch gestureTouch)
    {
        List<Vector2> list = new List<Vector2>(gestureTouch.touchPoints);

        m_SampledPoints = new List<Vector2>();
        m_SampledPoints.Add(list[0]);

        float plength = CalcPointsLength(list);
        float equalPointsDistance = plength / SAMPLED_POINTS_NUM;
        float distance = 0.0f;
        float tmpDistance = 0.0f;
        // Runs one step past the end to walk the closing edge. Each emitted point is inserted at
        // i, so the next step measures from it. A square of side 8 has perimeter 32 and spacing 1,
        // and each side yields points 1 to 8 units along it.
        for (int i = 1; i <= list.Count; ++i)
        {
            if (i < list.Count)
            {
                tmpDistance = Vector2.Distance(list[i - 1], list[i]);
            }
            else
            {
                tmpDistance = Vector2.Distance(list[list.Count - 1], list[0]);
            }
            if ((distance + tmpDistance) >= equalPointsDistance)
            {
                Vector2 point = new Vector2();
                if (i < list.Count)
                {
                    point.x = list[i - 1].x + ((equalPointsDistance - distance) / tmpDistance) *
                        (list[i].x - list[i - 1].x);
                    point.y = list[i - 1].y + ((equalPointsDistance - distance) / tmpDistance) *
                        (list[i].y - list[i - 1].y);
                    list.Insert(i, point);
                }
                else
                {
                    point.x = list[list.Count - 1].x + ((equalPointsDistance - distance) / tmpDistance) *
                        (list[0].x - list[list.Count - 1].x);
                    point.y = list[list.Count - 1].y + ((equalPointsDistance - distance) / tmpDistance) *
                        (list[0].y - list[list.Count - 1].y);
                    list.Insert(list.Count, point);
                }

                // The start point counts toward the 32. In the square example the limit is reached
                // just before a point would land back on the start.
                if (m_SampledPoints.Count < SAMPLED_POINTS_NUM)
                {
                    m_SampledPoints.Add(point);
                }
                else
                {
                    break;
                }

                distance = 0.0f;
            }
            else distance += tmpDistance;
        }
    }

    private void CalcOutline()
    {
        if (m_SampledPoints == null || m_SampledPoints.Count == 0)
        {
            return;
        }

        // Edge i runs from point i to point i+1 and the last edge closes the loop, so the vectors
        // sum to zero and absolute position drops out.
        m_cpxOutline = new Vector2[m_SampledPoints.Count];
        for (int i = 0; i < m_SampledPoints.Count - 1; ++i)
        {
            m_cpxOutline[i] = m_SampledPoints[i + 1] - m_SampledPoints[i];
        }
        m_cpxOutline[m_SampledPoints.Count - 1] = m_SampledPoints[0] - m_SampledPoints[m_SampledPoints.Count - 1];
    }
    private void CalcMaxICF()
    {
        if (m_aTemplates == null || m_cpxOutline == null)
        {
            return;
        }

        int fIndex = 0;
        // One slot per cyclic shift of the outline, so every start point is tried.
        m_icf = new Vector2[m_cpxOutline.Length];
        // Two scores per template, one for each outline; a template that fails to load does not
        // advance fIndex, so trailing slots stay 0.
        m_aMaxICF = new float[GESTURES_NUM * 2];

        for (int i = 0; i < GESTURES_NUM; ++i)
        {
            if (m_aTemplates[i].m_readOK)
            {
                ComplexMath.NormICF(m_cpxOutline, m_aTemplates[i].m_cpxEqOutline, m_icf);
                m_aMaxICF[fIndex] = ComplexMath.MaxNormICF(m_icf);

                ComplexMath.NormICF(m_cpxOutline, m_aTemplates[i].m_cpxEqRevOutline, m_icf);
                m_aMaxICF[fIndex + 1] = ComplexMath.MaxNormICF(m_icf);

                fIndex += 2;
            }
        }
    }

    private void WriteToTemp()
    {
    }
}
