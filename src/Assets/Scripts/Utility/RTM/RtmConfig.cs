/*
 * Serializable set of RTM area, project id and dispatcher host and port, filled by its constructor
 * or by serialization.
 */
using UnityEngine;

[System.Serializable]
public class RtmConfig
{
    public string Area;
    public int Project;
    public string Dispatcher;
    public int Disport;

    public RtmConfig(string area, int project, string dispatcher, int disport)
    {
        Area = area;
        Project = project;
        Dispatcher = dispatcher;
        Disport = disport;
    }
}
