/*
 * Draws an outline as several concentric rings of shadow copies of the graphic's vertices. The
 * ring count and samples per ring come from the three clamped settings, and each setter marks the
 * graphic's vertices dirty so the mesh is rebuilt. Ring i of circleCount sits at i/circleCount of
 * effectDistance, and each ring gets sampleIncrement more copies than the ring before it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Common.GameUI
{
    public class CircleOutline : ModifiedShadow
    {
        public int circleCount
        {
            get { return m_circleCount; }
            set
            {
                // Values below 1 are raised to 1, so there is always at least one ring and the
                // divisions by circleCount never divide by zero.
                m_circleCount = Mathf.Max(value, 1);
                if (graphic != null)
                    graphic.SetVerticesDirty();
            }
        }

        public int firstSample
        {
            get { return m_firstSample; }
            set
            {
                // Two samples per ring is the lowest value kept.
                m_firstSample = Mathf.Max(value, 2);
                if (graphic != null)
                    graphic.SetVerticesDirty();
            }
        }

        public int sampleIncrement
        {
            get { return m_sampleIncrement; }
            set
            {
                m_sampleIncrement = Mathf.Max(value, 1);
                if (graphic != null)
                    graphic.SetVerticesDirty();
            }
        }

        [SerializeField]
        private int m_circleCount = 2;
        [SerializeField]
        private int m_firstSample = 4;
        [SerializeField]
        private int m_sampleIncrement = 2;

        public override void ModifyVertices(List<UIVertex> verts)
        {
            if (!IsActive())
                return;

            // This is the sum of an arithmetic series of samples per ring: with firstSample 4,
            // increment 2 and 2 circles it is (8 + 2) * 2 / 2 = 10, which is 4 + 6.
            int shadowCount = (m_firstSample*2 + m_sampleIncrement*(m_circleCount - 1))*m_circleCount/2;

            // Reserves room for the original vertices plus one vertex-sized block for every shadow
            // copy.
            verts.Capacity = verts.Count*(shadowCount + 1);

            int vertCount = verts.Count;

            int v1 = 0;
            int dirSampleCount = m_firstSample;

            // With effectDistance (4, 2) and 2 circles, the rings get radii (2, 1) and (4, 2).
            float xRadius = effectDistance.x/circleCount;
            float yRadius = effectDistance.y/circleCount;

            for (int i = 1; i <= m_circleCount; i++)
            {
                float xDist = xRadius*i;
                float yDist = yRadius*i;

                float angleStep = 2*Mathf.PI/dirSampleCount;

                // Odd rings start half a step round, so their samples fall between those of the
                // even rings.
                float angle = (i%2)*angleStep*0.5f;

                for (int j = 0; j < dirSampleCount; j++)
                {
                    // Each pass moves v1 on by vertCount, so every call gets the next block of
                    // vertCount indices.
                    int v2 = v1 + vertCount;
                    ApplyShadow(verts, effectColor, v1, v2, xDist*Mathf.Cos(angle), yDist*Mathf.Sin((angle)));

                    v1 = v2;

                    angle += angleStep;
                }

                dirSampleCount += m_sampleIncrement;
            }
        }
    }
}
