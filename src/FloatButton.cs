/*
 * Fills one FloatButton from its JSON entry: the button's own widget_id, then, from its "action"
 * object, the action type, the widget it acts on and, for TRIGGER actions only, a list of
 * TriggerAction built from the "triggers" array. A key that is absent leaves its field at the
 * default, and parsing stops at the first missing level.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;

// One element of a page's "fixed_buttons": a button of the app that acts on a widget of the page
// (the app presses it with FloatButtonsPress(buttonID)).
public class FloatButton
{
    public string buttonID = string.Empty;
    public ActionType actionType = ActionType.NONE;
    public JsonData buttonActionData;
    public string trgggerWidgetID = string.Empty;
    public List<TriggerAction> buttonTriggerArray;
    public int actionIndex = 0;

    public void LoadButtonData(JsonData buttonData)
    {
        if (buttonData == null)
        {
            return;
        }
        IDictionary buttonDataDic = buttonData.EnsureDictionary();
        if (buttonDataDic.Contains("widget_id"))
        {
            buttonID = buttonData["widget_id"].ToString();
        }
        // With no "action" key only buttonID is set, and buttonActionData stays null.
        if (!buttonDataDic.Contains("action"))
        {
            return;
        }

        JsonData buttonAction = buttonData["action"];
        if (buttonAction == null)
        {
            return;
        }
        buttonActionData = buttonAction;
        IDictionary buttonActionDic = buttonAction.EnsureDictionary();
        if (buttonActionDic.Contains("type"))
        {
            // The JSON number is cast straight to the enum, so a value of 2 becomes whichever
            // ActionType member has the value 2.
            actionType = (ActionType)(int)buttonAction["type"];
        }
        if (buttonActionDic.Contains("widget_id"))
        {
            trgggerWidgetID = buttonAction["widget_id"].ToString();
        }
        // buttonTriggerArray stays null unless the type is TRIGGER and "triggers" is a non-empty
        // array.
        if (actionType == ActionType.TRIGGER && buttonActionDic.Contains("triggers"))
        {
            JsonData triggersJsondata = buttonAction["triggers"];
            if (triggersJsondata.IsArray && triggersJsondata.Count > 0)
            {
                buttonTriggerArray = new List<TriggerAction>();
                for (int index = 0; index < triggersJsondata.Count; index++)
                {
                    JsonData arrayTriggerData = triggersJsondata[index];
                    // Null entries are skipped, so the list can be shorter than the JSON array.
                    if (arrayTriggerData != null)
                    {
                        TriggerAction trigger = new TriggerAction();
                        if (((IDictionary)arrayTriggerData).Contains("widget_id"))
                        {
                            trigger.triggerWidgetID = (string)arrayTriggerData["widget_id"];
                        }
                        // Each trigger gets exactly one WidgetGroupAnimation, loaded from the same
                        // trigger entry that gave its widget_id.
                        WidgetGroupAnimation widgetTriggerAnimation = new WidgetGroupAnimation();
                        widgetTriggerAnimation.LoadGroupAnimation(arrayTriggerData);
                        trigger.widgetTriggerAnimations.Add(widgetTriggerAnimation);
                        buttonTriggerArray.Add(trigger);
                    }
                }
            }
        }
    }
}
