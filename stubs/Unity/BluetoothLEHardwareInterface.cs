// Stand-in for the Bluetooth LE plug-in (BluetoothLEHardwareInterface) and for the laser rangefinder it
// reaches: one device that advertises DeviceName, offers service FFE0 with characteristic FFE1 and, once
// subscribed, notifies each Measure call as ASCII text. Callbacks arrive in a later frame, as the
// plug-in's do, through the receiver object that Initialize makes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

public class BluetoothDeviceScript : MonoBehaviour
{
    public Action InitializedAction;
    public Action<string> DiscoveredServiceAction;
    internal Queue<Action> pending = new Queue<Action>();

    void Update()
    {
        int n = pending.Count;
        for (int i = 0; i < n; i++) pending.Dequeue()();
    }
}

public static class BluetoothLEHardwareInterface
{
    /// <summary>The stand-in device: the name it advertises and its address.</summary>
    public static string DeviceName = "[DOBIY]";
    public static string DeviceAddress = "20:C3:8F:D0:B1:01";

    static BluetoothDeviceScript receiver;
    static bool connected;
    static Action<string> onDisconnect;
    static Action<string, string, byte[]> onNotify;

    public static BluetoothDeviceScript bluetoothDeviceScript
    {
        get
        {
            if (!receiver) receiver = new GameObject("BluetoothLEReceiver").AddComponent<BluetoothDeviceScript>();
            return receiver;
        }
    }

    static void Later(Action a) { bluetoothDeviceScript.pending.Enqueue(a); }

    /// <summary>
    /// asCentral, asPeripheral and errorAction are ignored here; the plug-in reports failures
    /// through errorAction, which this stub never calls.
    /// </summary>
    public static BluetoothDeviceScript Initialize(bool asCentral, bool asPeripheral, Action action, Action<string> errorAction)
    {
        BluetoothDeviceScript s = bluetoothDeviceScript;
        s.InitializedAction = action;
        Later(() => { if (s.InitializedAction != null) s.InitializedAction(); });
        return s;
    }

    public static void DeInitialize(Action action)
    {
        connected = false;
        onNotify = null;
        Later(action);
    }

    public static void FinishDeInitialize() { Debug.Log("BLE: deinitialized"); }

    public static void ScanForPeripheralsWithServices(string[] serviceUUIDs, Action<string, string> action, Action<string, string, int, byte[]> actionAdvertisingInfo, bool rssiOnly)
    {
        Later(() =>
        {
            if (action != null) action(DeviceAddress, DeviceName);
            if (actionAdvertisingInfo != null) actionAdvertisingInfo(DeviceAddress, DeviceName, -60, new byte[0]);
        });
    }

    /// <summary>
    /// Empty in this stub, where the plug-in stops its running scan; here each scan call reports
    /// the one device once and nothing more follows anyway.
    /// </summary>
    public static void StopScan() { }

    public static void ConnectToPeripheral(string name, Action<string> connectAction, Action<string, string> serviceAction, Action<string, string, string> characteristicAction, Action<string> disconnectAction)
    {
        if (name != DeviceAddress) return;
        Later(() =>
        {
            connected = true;
            onDisconnect = disconnectAction;
            if (connectAction != null) connectAction(name);
            if (serviceAction != null) serviceAction(name, "FFE0");
            if (characteristicAction != null) characteristicAction(name, "FFE0", "FFE1");
        });
    }

    public static void SubscribeCharacteristicWithDeviceAddress(string name, string service, string characteristic, Action<string, string> notificationAction, Action<string, string, byte[]> action)
    {
        Later(() =>
        {
            if (!connected || name != DeviceAddress) return;
            onNotify = action;
            if (notificationAction != null) notificationAction(name, characteristic);
        });
    }

    public static void DisconnectAll()
    {
        if (!connected) return;
        connected = false;
        onNotify = null;
        Action<string> d = onDisconnect;
        if (d != null) Later(() => d(DeviceAddress));
    }

    public static string FullUUID(string uuid)
    {
        if (uuid.Length == 4) return "0000" + uuid + "-0000-1000-8000-00805F9B34FB";
        if (uuid.Length == 8) return uuid + "-0000-1000-8000-00805F9B34FB";
        return uuid;
    }

    /// <summary>The device takes a reading: five characters before the number and four after it.</summary>
    public static void Measure(float metres)
    {
        byte[] data = Encoding.ASCII.GetBytes("DIST " + metres.ToString("0.000", CultureInfo.InvariantCulture) + " m\r\n");
        Later(() => { if (connected && onNotify != null) onNotify(DeviceAddress, "FFE1", data); });
    }
}
