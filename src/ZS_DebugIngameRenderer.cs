/*
 * Queues coloured line segments and draws them with immediate-mode GL after the camera renders,
 * keeping each one for timeAlive seconds. RenderLine appends to a shared list. OnPostRender draws
 * every queued line, subtracts the frame delta from each line's time, then drops the lines whose
 * time has run out.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZS_DebugIngameRenderer : ZS_MonoBehaviour
{
    private struct DebugLine
    {
        public Color color;
        public ZS_Vector3 from;
        public ZS_Vector3 to;
        public float timeAlive;
    }

    private List<DebugLine>     debugLines = new List<DebugLine>();

    [SerializeField]
    private Material    mat;

    public void RenderLine(Color color, ZS_Vector3 from, ZS_Vector3 to, float timeAlive = 0.0f)
    {
        DebugLine line;
        line.color = color;
        line.from = from;
        line.to = to;
        line.timeAlive = timeAlive;
        debugLines.Add(line);
    }

    protected void OnPostRender()
    {
        foreach (var debugLine in debugLines)
        {
            GL.PushMatrix();
            // The material's first pass has to be set before GL.Begin so the lines take its
            // shader, and mat must be assigned.
            mat.SetPass(0);
            GL.Begin(GL.LINES);

            GL.Color(debugLine.color);
            GL.Vertex(debugLine.from);
            GL.Vertex(debugLine.to);

            GL.End();

            GL.PopMatrix();
        }

        for (int i = 0; i < debugLines.Count; ++i)
        {
            var line = debugLines[i];
            line.timeAlive -= Time.deltaTime;
            debugLines[i] = line;
        }

        // A line added with the default timeAlive of 0 is drawn once and removed in the same call.
        // A line added with 0.5 keeps being drawn until about half a second of frame time has been
        // subtracted.
        debugLines.RemoveAll(line => line.timeAlive <= 0.0f);
    }
}
