/*
 * Base for retry-style result menus: binds child NGUI buttons to handler methods by name and
 * supplies fade-driven navigation handlers. Each navigation handler except retry sends a request
 * event and fades out for one second. In the fade-out callback it sends a completion event, fades
 * back in, closes the menu and clears ButtonLock. Subclasses override these handlers to add steps.
 */
using UnityEngine;

public class UIRetryMenuBase : UIController
{
    /// <summary>
    /// Immutable pair of a child transform path and a method name, read only through its two
    /// properties.
    /// </summary>
    protected struct ButtonCallbackInfo
    {
        private string m_ObjectName;
        private string m_FunctionName;

        public ButtonCallbackInfo(string obj_name, string func_name)
        {
            m_ObjectName = obj_name;
            m_FunctionName = func_name;
        }

        public string Object_Name
        {
            get
            {
                return m_ObjectName;
            }
        }

        public string Function_Name
        {
            get
            {
                return m_FunctionName;
            }
        }
    }

    protected void AttachEventToButtonMessage(ref ButtonCallbackInfo info)
    {
        AttachEventToButtonMessage(info.Object_Name, info.Function_Name);
    }

    /// <summary>
    /// Looks the button up by path relative to this transform and points its UIButtonMessage at
    /// this object with the given method name; a missing child or component is skipped silently.
    /// </summary>
    protected void AttachEventToButtonMessage(string button_name, string event_func_name)
    {
        Transform trans = transform;
        Transform button_trans = trans.FindChild(button_name);

        if (button_trans == null)
        {
            return;
        }

        UIButtonMessage msg = button_trans.gameObject.GetComponent<UIButtonMessage>();
        if (msg == null)
        {
            return;
        }

        msg.target = this.gameObject;
        msg.functionName = event_func_name;
    }

    protected virtual void OnPushReturnTitle()
    {
        this.OnButtonPush(() =>
        {
            App.GameControl.SendMessage("OnRequestTitleFadeStart");
            App.UI.FadeOut(() =>
            {
                App.GameControl.SendMessage("OnCompleteTitleFadeOut");
                // Title and lobby switch the application state before fading back in, while stage
                // select leaves the state unchanged.
                App.State.Change(ApplicationManager.STATE.MENU);
                App.UI.FadeIn(null, 1.0f);

                this.Close();
                ButtonLock = false;
            }, 1.0f);
        });
    }

    protected virtual void OnPushReturnRobby()
    {
        this.OnButtonPush(() =>
        {
            App.GameControl.SendMessage("OnRequestRobbyFadeStart");
            App.UI.FadeOut(() =>
            {
                App.GameControl.SendMessage("OnCompleteRobbyFadeOut");
                App.State.Change(ApplicationManager.STATE.ROBBY);
                App.UI.FadeIn(null, 1.0f);

                this.Close();
                ButtonLock = false;
            }, 1.0f);
        });
    }

    protected virtual void OnPushStageSelect()
    {
        this.OnButtonPush(() =>
        {
            App.GameControl.SendMessage("OnRequestStageSelectFadeStart");
            App.UI.FadeOut(() =>
            {
                App.GameControl.SendMessage("OnCompleteStageSelectFadeOut");
                App.UI.FadeIn(null, 1.0f);
                this.Close();
                ButtonLock = false;
            }, 1.0f);
        });
    }

    protected virtual void OnPushRetry()
    {
        // Retry has no fade and no OnButtonPush wrapper: both events go out at once, then the menu
        // closes and unlocks.
        App.GameControl.SendMessage("OnRequestRetryFadeStart");

        App.GameControl.SendMessage("OnCompleteRetryFadeOut");
        this.Close();
        ButtonLock = false;
    }
}
