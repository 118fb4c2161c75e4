/*
 * Analytics event "action" that carries an action name and a source. A null argument becomes an
 * empty string before it is formatted to size 64.
 */
using System.Collections;
using UnityEngine;

public class ELRIRAActionEvent : ELRIRAMentorEvent
{
    protected string _actionName;
    protected string _source;

    public ELRIRAActionEvent(string actionName, string source) : base("action")
    {
        _actionName = FormatString(actionName == null ? string.Empty : actionName, 64);
        _source = FormatString(source == null ? string.Empty : source, 64);
    }

    public override void AddEventData(Hashtable data)
    {
        base.AddEventData(data);

        data["name"] = _actionName;
        data["source"] = _source;
    }
}
