/*
 * Pairs a widget ID with the group animations it triggers.
 */
using System.Collections.Generic;

public class TriggerAction
{
    public string triggerWidgetID;
    public List<WidgetGroupAnimation> widgetTriggerAnimations = new List<WidgetGroupAnimation>();
}
