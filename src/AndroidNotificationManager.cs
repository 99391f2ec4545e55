/*
 * Adapts the shared notification manager to Android by passing the scheduling, showing and
 * cancelling of local notifications to the UTNotifications Manager singleton, always under one
 * fixed title. Start caches that singleton, so InitializeNotifications must run after Start. It
 * subscribes to the registration callback before initializing. A non-empty registration id goes to
 * the SendToken coroutine, and every failed send starts another attempt after a fixed delay, with
 * no limit on the number of attempts.
 */
using System.Collections;
using UnityEngine;
using UTNotifications;


public class AndroidNotificationManager : NotificationManager
{
    /// <summary>
    /// Seconds to wait before retrying a failed token send; the first attempt waits zero seconds.
    /// </summary>
    private const float RESEND_TOKEN_DELAY = 5f;
    private const string NOTIFICATION_TITLE = "Forge of Titans";

    private Manager _androidNotifications;

    //################################################################################
    //################################################################################

    protected override void Start()
    {
        base.Start();

        _androidNotifications = Manager.Instance;
    }

    //--------------------------------------------------------------------------------

    public override void InitializeNotifications()
    {
        // Subscribing first means the handler is already attached when Initialize reports a
        // registration id.
        _androidNotifications.OnSendRegistrationId += OnSendRegistrationId;
        _androidNotifications.Initialize(false, 0, false);
    }

    //--------------------------------------------------------------------------------

    private void OnSendRegistrationId(string providerName, string registrationId)
    {
        // An empty id is only logged; no send and no retry starts for it.
        if (string.IsNullOrEmpty(registrationId))
        {
            Debug.LogError("Android notifications error: the registration id is empty!");
        }
        else
        {
            StartCoroutine(DelayedSendToken(registrationId, 0));
        }
    }

    //--------------------------------------------------------------------------------

    protected override void ScheduleNotification(string notificationStr, int remainingSeconds, int notificationId)
    {
        _androidNotifications.ScheduleNotification(remainingSeconds, NOTIFICATION_TITLE, notificationStr, notificationId);
    }

    //--------------------------------------------------------------------------------

    protected override void ShowNotification(string notificationStr, int notificationId)
    {
        _androidNotifications.PostLocalNotification(NOTIFICATION_TITLE, notificationStr, notificationId);
    }

    //--------------------------------------------------------------------------------

    protected override void CancelLocalNotifications()
    {
        _androidNotifications.CancelAllNotifications();
    }

    //--------------------------------------------------------------------------------

    private IEnumerator DelayedSendToken(string token, float delay)
    {
        yield return new WaitForSeconds(delay);

        // On failure a fresh DelayedSendToken starts with a 5-second wait, so attempts repeat
        // every 5 seconds until one succeeds.
        StartCoroutine(SendToken(token, success =>
        {
            if (!success)
            {
                StartCoroutine(DelayedSendToken(token, RESEND_TOKEN_DELAY));
            }
        }));
    }
}
