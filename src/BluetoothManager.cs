/*
 * Drives a Bluetooth LE link to a measuring device through BluetoothLEHardwareInterface as a
 * polled state machine. While auto-connect is on, connectDevice runs every 5 seconds and moves the
 * shared static _state through init, scan, connect and subscribe. The asynchronous callbacks of
 * those steps also set _state themselves. Notifications from the subscribed characteristic are
 * decoded as ASCII, sliced, parsed and passed to handlerOfBtValue at most once per 2 seconds. A
 * disconnect tears everything down through Reconnect and restarts from None, while Start
 * separately reports a message for the current state to handlerOfBtStatus every 5 seconds.
 */
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;


public class BluetoothManager : MonoBehaviour
{
    #region Status Delegate
    /// <summary>
    /// call back method of value reading
    /// </summary>
    /// <param name="btValue"></param>
    public delegate void HandlerOfBtValue(float btValue);
    /// <summary>
    /// call back method when status has been changed
    /// </summary>
    /// <param name="state"></param>
    public delegate void HandlerOfBtStatus(States state, string msg);

    /// <summary>
    /// Static, so one subscriber list is shared by every instance; both are null-checked before
    /// each call, so having no listener is allowed.
    /// </summary>
    public static HandlerOfBtValue handlerOfBtValue;
    public static HandlerOfBtStatus handlerOfBtStatus;

    #endregion

    public enum States
    {
        None,
        Init,
        Scan,
        TargetFound,
        StopScan,
        Connect,
        Disconnect,
        Subscribe,
        Unsubscribe,
        PowerOff,
        Disabled,
        Unknown,
        NotSupported,
        NotAuthorized,
    }

    /// <summary>
    /// measuere tool name
    /// </summary>
    public static bool canConnect;
    /// <summary>
    /// Matched against the advertised name after Trim and ToUpper, so entries must be upper case
    /// with no surrounding spaces; the brackets are part of the name.
    /// </summary>
    static ArrayList _targetDeviceNames = new ArrayList { "[DOBIY]", "[FSSC1]" };
    /// <summary>
    /// Set on a scan match and again on every notification; connect and subscribe use it.
    /// </summary>
    static string _targetDeviceAddress = string.Empty;

    /// <summary>
    /// Short UUID forms; connect expands both these and the reported ones with FullUUID before
    /// comparing.
    /// </summary>
    static string _servicesUUID = "FFE0";
    static string _characteristic = "FFE1";


    /// <summary>
    /// Static and written from the plugin callbacks as well as from connectDevice, so it holds
    /// whatever the last completed step set.
    /// </summary>
    public static States _state = States.None;
    /// <summary>
    /// Returns the stored peripheral address, which is empty until a scan match.
    /// </summary>
    public string TargetDeviceName { get { return _targetDeviceAddress; } }

    /// <summary>
    /// Only tracks the changes made by EnableAutoConnect and DisableAutoConnect.
    /// </summary>
    bool _autoConnect;
    public bool AutoConnect
    {
        get
        {
            return _autoConnect;
        }
    }

    /// <summary>
    /// Initialised when the class is first used, so a reading arriving within 2 seconds of that is
    /// dropped.
    /// </summary>
    static DateTime _lastMeasureTime = DateTime.Now;

    /// <summary>
    /// State machine
    /// </summary>
    public void connectDevice()
    {
        // Only exceptions thrown synchronously by the step calls land in the catch; the plugin
        // callbacks run later, outside this try.
        try
        {
            switch (_state)
            {
                case States.None:
                    init();
                    break;

                case States.Init:
                    scan();
                    break;

                // Scan and Subscribe wait on their callbacks, so a tick in those states does
                // nothing.
                case States.Scan:
                    break;

                case States.StopScan:
                    scan();
                    break;

                // Polling stops here whether or not connect ran, so with canConnect false nothing
                // advances until EnableAutoConnect is called again.
                case States.TargetFound:
                    if (canConnect) connect();
                    DisableAutoConnect();
                    break;

                case States.Disconnect:
                    scan();
                    break;

                case States.Connect:
                    subscribe();
                    break;

                case States.Subscribe:
                    break;
                // This is also the state the catch below leaves behind, so after an exception the
                // ticks idle until Reconnect resets _state to None.
                case States.NotSupported:
                    break;
                case States.NotAuthorized:
                // NotAuthorized and every unlisted state, including PowerOff, Disabled and Unknown
                // from init's error path, retry initialisation on the next tick.
                default:
                    init();
                    break;
            }
        }
        catch (Exception e)
        {
            _state = States.NotSupported;
            Debug.Log(string.Format("BTLog~~ catched exception: {0}", e.ToString()));

        }
    }
    /// <summary>
    /// Clears canConnect and the plugin's discovered-service and initialized actions, disconnects
    /// all peripherals, then deinitialises; only when deinitialisation finishes does _state return
    /// to None and polling restart, so the next tick calls init.
    /// </summary>
    public void Reconnect()
    {
        canConnect = false;
        BluetoothLEHardwareInterface.bluetoothDeviceScript.DiscoveredServiceAction = null;
        BluetoothLEHardwareInterface.bluetoothDeviceScript.InitializedAction = null;
        Disconnect();
        BluetoothLEHardwareInterface.DeInitialize(() =>
        {
            BluetoothLEHardwareInterface.FinishDeInitialize();
            _state = States.None;
            this.EnableAutoConnect();
        });
    }

    void Disconnect()
    {
        BluetoothLEHardwareInterface.DisconnectAll();
    }

    /// <summary>
    /// call back method of Bytes -> String
    /// </summary>
    /// <param name="bytes"></param>
    /// 
    protected string BytesToString(byte[] bytes) {
        // ASCII decoding turns any byte above 127 into '?'.
        System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
        return encoding.GetString(bytes);
    }



    private void init()
    {
        // On success the state becomes Init and a scan starts at once rather than waiting for the
        // next tick.
        BluetoothLEHardwareInterface.Initialize(true, false, () =>
        {
            _state = States.Init;
            scan();

            Debug.Log(string.Format("BTLog~~ Status After click: {0}", _state.ToString()));
        }, (error) =>
        {
            Debug.Log(string.Format("BTLog~~ Init error:{0}", error));


            // The error is mapped to a state only after deinitialisation completes; matching is on
            // the upper-cased text, and any text not listed becomes Unknown.
            BluetoothLEHardwareInterface.DeInitialize(() =>
            {
                switch (error.ToUpper())
                {
                    case "BLUETOOTH LE NOT AUTHORIZED":
                        _state = States.NotAuthorized;
                        break;
                    case "BLUETOOTH LE POWERED OFF":
                        _state = States.PowerOff;
                        break;
                    case "BLUETOOTH LE NOT SUPPORTED":
                        _state = States.NotSupported;
                        break;
                    case "BLUETOOTH LE STATE UNKNOWN":
                        _state = States.Unknown;
                        break;
                    case "BLUETOOTH LE NOT ENABLED":
                        _state = States.Disabled;
                        break;
                    default:
                        _state = States.Unknown;
                        break;
                }

            });
            Debug.Log(string.Format("BTLog~~ Status After click: {0}", _state.ToString()));
        });
    }

    private void scan()
    {
        // A null service filter reports every advertising peripheral, and each report sets _state
        // to Scan, including reports from devices that are not the target.
        BluetoothLEHardwareInterface.ScanForPeripheralsWithServices(null, null, (address, name, dontknow, adData) =>
        {
            _state = States.Scan;
            Debug.Log(string.Format("BTLog~~ Status After click: {0}", _state.ToString()));

            Debug.Log(string.Format("BTLog~~ Device: {0} id: {1}", name, address));
            // Example: an advertised name " [fssc1] " becomes "[FSSC1]" and matches.
            if (_targetDeviceNames.Contains(name.Trim().ToUpper()))
            {

                // Stopping the scan before recording the address keeps later reports from
                // overwriting _targetDeviceAddress and _state.
                BluetoothLEHardwareInterface.StopScan();
                _state = States.StopScan;
                Debug.Log(string.Format("BTLog~~ Status After click: {0}", _state.ToString()));


                _targetDeviceAddress = address;
                _state = States.TargetFound;

                Debug.Log(string.Format("BTLog~~ Status After click: {0}", _state.ToString()));
                Debug.Log(string.Format("BTLog~~ TargetAddress: {0}", _targetDeviceAddress));
                Debug.Log(string.Format("BTLog~~ TargetDeviceName: {0}", name));

                // Connects straight away only when allowed; otherwise the next tick sees
                // TargetFound.
                if (canConnect) connect();
            }
            else
            {
                Debug.Log("BTLog~~ Target Device not found");
            }
        }, false);

    }

    public void connect()
    {

        // The third callback receives a service and characteristic, and only the pair matching
        // FFE0/FFE1 leads to subscribe; the disconnect callback triggers a full Reconnect.
        BluetoothLEHardwareInterface.ConnectToPeripheral(_targetDeviceAddress, null, null, (connectedAddress, serviceUUID, characteristicUUID) =>
        {

            _state = States.Connect;
            Debug.Log(string.Format("BTLog~~ Connected device: {0}", connectedAddress));
            Debug.Log(string.Format("BTLog~~ service: {0}, character: {1}", serviceUUID, characteristicUUID));


            // Both sides are expanded to full form and upper-cased, so a short "ffe0" and its full
            // form compare equal.
            string currDeviceService = BluetoothLEHardwareInterface.FullUUID(serviceUUID).ToUpper();
            string targetDeviceService = BluetoothLEHardwareInterface.FullUUID(_servicesUUID).ToUpper();

            string currDeviceCharacter = BluetoothLEHardwareInterface.FullUUID(characteristicUUID).ToUpper();
            string targetDeviceCharacter = BluetoothLEHardwareInterface.FullUUID(_characteristic).ToUpper();

            if (currDeviceService.Equals(targetDeviceService) && currDeviceCharacter.Equals(targetDeviceCharacter))
            {
                subscribe();

            }
            else
            {
                Debug.Log(string.Format("BTLog~~ Subscribe Failed! currService: {0}, currCharacter:{1}", currDeviceService, currDeviceCharacter));
            }

            Debug.Log(string.Format("BTLog~~ Status After click: {0}", _state.ToString()));
        }, (disConnectAddress) =>
        {
            Reconnect();
        });


    }

    /// <summary>
    /// Subscribes to _characteristic on _servicesUUID at the stored address; the first callback
    /// confirms the subscription, and the second runs for each notification.
    /// </summary>
    private void subscribe()
    {

        BluetoothLEHardwareInterface.SubscribeCharacteristicWithDeviceAddress(_targetDeviceAddress, _servicesUUID, _characteristic, (addr, chara) =>
        {
            _state = States.Subscribe;
            // Clearing canConnect stops scan callbacks and the TargetFound case from connecting
            // again while subscribed.
            canConnect = false;
            Debug.Log(string.Format("BTLog~~ Status After click: {0}", _state.ToString()));

            Debug.Log(string.Format("BTLog~~ address:{0}, characteristic:{1}", addr, chara));
        }, (address, characteristic, bytesData) =>
        {
            // Overwrites the stored address with the one the notification came from.
            _targetDeviceAddress = address;
            string received = BytesToString(bytesData);

            Debug.Log(string.Format("BTLog~~ address: {0}, characteristic: {1}, data: {2}", address, characteristic, received));
            if (handlerOfBtValue != null)
            {
                // Drops the first 5 and last 4 characters, e.g. a 12-character payload keeps the 3
                // characters at indexes 5 to 7; slicing happens only when a value handler is
                // attached.
                string valueText = received.Substring(5, (received.Length) - 5 - 4);

                // A reading is delivered only when now is strictly later than 2 seconds after the
                // last delivered one. With the last at t=0, readings at t=1.5 and t=2.0 are
                // dropped and one at t=2.1 is passed on.
                DateTime now = System.DateTime.Now;
                //2s interval
                if (_lastMeasureTime.AddSeconds(2).CompareTo(now) == -1)
                {
                    // The device sends a dot decimal, read whatever the phone's culture; the result is
                    // rounded to 2 decimals with halves away from zero, e.g. 1.235 becomes 1.24.
                    handlerOfBtValue((float)Math.Round(double.Parse(valueText, CultureInfo.InvariantCulture), 2, MidpointRounding.AwayFromZero));
                    // Updated only after a delivery, so dropped readings do not move the reference
                    // time.
                    _lastMeasureTime = now;
                }
            }

        });
    }


    /// <summary>
    /// Sends a message for the current _state, except StopScan and Connect, which report nothing.
    /// Most messages hold two parts separated by '|', but the Subscribe one has no separator.
    /// </summary>
    private void CallHandlerOfStatus()
    {
        if (handlerOfBtStatus != null)
        {
            string message = string.Empty;
            switch (_state)
            {
                case States.None:
                    message = "蓝牙未连接|请开启手机蓝牙和测距仪";
                    handlerOfBtStatus(_state, message);
                    break;
                case States.Init:
                    message = "蓝牙未连接|请开启手机蓝牙和测距仪";
                    handlerOfBtStatus(_state, message);
                    break;
                case States.Scan:
                    message = "蓝牙未连接|请开启手机蓝牙和测距仪";
                    handlerOfBtStatus(_state, message);
                    break;
                case States.TargetFound:
                    message = "蓝牙未连接|请开启手机蓝牙和测距仪";
                    handlerOfBtStatus(_state, message);
                    break;
                case States.StopScan:
                    break;
                case States.Connect:
                    break;
                case States.Disconnect:
                    message = "蓝牙未连接|请开启手机蓝牙和测距仪";
                    handlerOfBtStatus(_state, message);
                    break;
                case States.Subscribe:
                    message = "已订阅";
                    handlerOfBtStatus(_state, message);
                    break;
                case States.Unsubscribe:
                    message = "蓝牙未连接|请开启手机蓝牙和测距仪";
                    handlerOfBtStatus(_state, message);
                    break;
                case States.PowerOff:
                    message = "蓝牙未连接|蓝牙未开启";
                    handlerOfBtStatus(_state, message);
                    break;
                case States.Disabled:
                    message = "蓝牙未连接|请开启手机蓝牙和测距仪";
                    handlerOfBtStatus(_state, message);
                    break;
                case States.Unknown:
                    message = "蓝牙未连接|蓝牙未知错误";
                    handlerOfBtStatus(_state, message);
                    break;
                case States.NotSupported:
                    message = "蓝牙未连接|您的手机无法连接测距仪";
                    handlerOfBtStatus(_state, message);
                    break;
                case States.NotAuthorized:
                    message = "蓝牙未连接|蓝牙未授权";
                    handlerOfBtStatus(_state, message);
                    break;
                default:
                    message = "蓝牙未连接|请开启手机蓝牙和测距仪";
                    handlerOfBtStatus(_state, message);

                    break;
            }
        }
    }

    /// <summary>
    /// called in every 5 second
    /// </summary>
    public void EnableAutoConnect()
    {
        // The IsInvoking check keeps repeated calls from stacking schedules; the first tick comes
        // after 1 second, then every 5.
        if (!IsInvoking("connectDevice"))
        {
            InvokeRepeating("connectDevice", 1f, 5f);
            _autoConnect = true;
        }
    }
    /// <summary>
    /// dispose the repeated called method
    /// </summary>
    public void DisableAutoConnect()
    {
        // Cancels every scheduled connectDevice call on this behaviour, and does nothing when none
        // is pending.
        if (IsInvoking("connectDevice"))
        {
            CancelInvoke("connectDevice");
            _autoConnect = false;
        }
    }

    void DisableAutoConnectIfSubscribed()
    {
        if (_state == States.Subscribe)
        {
            DisableAutoConnect();
        }
    }

    /// <summary>
    /// Status reporting is scheduled independently of auto-connect and keeps running after polling
    /// stops.
    /// </summary>
    void Start()
    {
        if (!IsInvoking("CallHandlerOfStatus"))
        {
            InvokeRepeating("CallHandlerOfStatus", 1f, 5f);
        }
    }
}
