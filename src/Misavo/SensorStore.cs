using System.Diagnostics;
using System.Reflection;
using System.Windows.Threading;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.Advertisement;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Devices.Enumeration;
using Windows.Devices.Radios;
using Windows.Foundation;
using Windows.Security.Cryptography;
using uniffi.misavo;

namespace Misavo;

/// <summary>
/// The BLE client: scans for fitness-equipment peripherals, subscribes to the standard
/// fitness/physiology services, and turns notifications into <see cref="SensorSnapshot"/>
/// readings. Everything touching the Bluetooth stack runs on the UI thread.
/// </summary>
internal sealed class SensorStore
{
    /// <summary>
    /// Now is measured from this monotonic Stopwatch, which starts once per process, so link and
    /// telemetry timing is unaffected by clock changes.
    /// </summary>
    private static readonly Stopwatch Clock = Stopwatch.StartNew();

    public static double Now => Clock.Elapsed.TotalSeconds;

    public const string ShowAllKey = "showAllDevices";
    private const string RememberedKey = "rememberedDevices";
    public const string ShareEquipmentKey = "shareEquipmentReports";

    public event Action? Changed;

    /// <summary>Every sensor reading, on its own type so cards observe only it.</summary>
    public SensorSnapshot Snapshot { get; } = new();

    private string status = "Bluetooth starting…";
    public string Status
    {
        get => status;
        set
        {
            if (status == value) return;
            status = value;
            SessionLog.Shared.Info("status", value);
            NotifyChanged();
        }
    }

    public List<Peripheral> Peripherals { get; } = [];

    /// <summary>
    /// Addresses a system-level connection has been seen on, whether or not this app added them.
    /// </summary>
    public HashSet<ulong> SystemConnected { get; } = [];

    /// <summary>Peripherals this app has opened links to itself, by address.</summary>
    public HashSet<ulong> ConnectedIds { get; } = [];

    /// <summary>Devices remembered from the last app session, reconnected at startup.</summary>
    private readonly HashSet<ulong> remembered =
        new(Settings.Get<List<ulong>>(RememberedKey) ?? []);

    /// <summary>
    /// Devices already reconnect-attempted from a scan's discovery path this session, so
    /// advertisement bursts can't start a connection storm against a peripheral that's down.
    /// </summary>
    private readonly HashSet<ulong> rememberedTried = [];

    /// <summary>One entry per peripheral this app has opened a link to.</summary>
    private readonly Dictionary<ulong, BleLink> links = [];

    private readonly LinkSupervisor linkWatch = new();

    private readonly Dispatcher dispatcher;
    private readonly DispatcherTimer workoutTimer;
    private readonly DispatcherTimer readoutTimer;
    private bool changePending;

    public string? BluetoothAdapterName { get; private set; }

    /// <summary>The peripheral's Bluetooth address as twelve hex digits.</summary>
    public static string EquipmentId(Peripheral peripheral) => peripheral.Address.ToString("X12");

    /// <summary>The equipment report as JSON, or null when sharing is off.</summary>
    public string? EquipmentReport(EquipmentVerdict[] verdicts)
    {
        if (!Settings.GetBool(ShareEquipmentKey, false)) return null;
        // Without an assembly version the report says "dev". Otherwise it gives major.minor.build.
        var version = Assembly.GetExecutingAssembly().GetName().Version;
        return Equipment.ReportJson(verdicts, new EquipmentContext(
            version is null ? "dev" : $"{version.Major}.{version.Minor}.{version.Build}",
            $"Windows {Environment.OSVersion.Version}",
            BluetoothAdapterName));
    }

    /// <summary>A machine's identity: manufacturer, model, firmware. Null until it has read them.</summary>
    public string? DeviceDetail(Peripheral peripheral)
    {
        var device = Equipment.Device(EquipmentId(peripheral));
        if (device is null) return null;
        var parts = new[] { device.Manufacturer, device.Model, device.Firmware is { } f ? "fw " + f : null };
        var filled = parts.Where(p => p is not null).ToArray();
        // Missing fields are left out. For example, a device that reports only a model and
        // firmware 2.1 gives "Model · fw 2.1", and a device that reports none gives null.
        return filled.Length == 0 ? null : string.Join(" · ", filled);
    }

    public EquipmentLog Equipment { get; } = new();

    private string ergStatus = "Connect a trainer to enable ERG";
    public string ErgStatus
    {
        get => ergStatus;
        private set
        {
            if (ergStatus == value) return;
            ergStatus = value;
            SessionLog.Shared.Info("erg", value);
        }
    }

    /// <summary>
    /// Any machine this app has opened, not only the ones that expose the ERG control point.
    /// </summary>
    public bool NeedsQuitTeardown => links.Count > 0;

    /// <summary>The last finished workout, waiting to be pushed; null when there is none.</summary>
    public WorkoutRecording? PendingPush { get; private set; }

    private string pushStatus = "";
    public string PushStatus
    {
        get => pushStatus;
        set
        {
            if (pushStatus == value) return;
            pushStatus = value;
            if (value.Length > 0) SessionLog.Shared.Info("push", value);
            NotifyChanged();
        }
    }

    /// <summary>The structured workout being followed, or null for a free ride.</summary>
    public WorkoutPlan? Plan { get; private set; }

    /// <summary>Chime when the plan crosses into a new step.</summary>
    public bool StepSound
    {
        get => Settings.GetBool("planStepSound", true);
        set { Settings.Set("planStepSound", value); NotifyChanged(); }
    }

    /// <summary>The ride controller's steering signal.</summary>
    public sbyte RideSteer { get; private set; }

    /// <summary>How often the ride controller's autopilot button has been pressed.</summary>
    public int RideAutopilotPresses { get; private set; }

    private readonly Dictionary<ulong, uint> ridePressed = [];
    private readonly HashSet<ulong> rideControllers = [];

    private int? chimedStep;

    /// <summary>Whether the open workout has followed a plan.</summary>
    private bool workoutFollowedPlan;

    /// <summary>Set while a ramp test runs; stopped when it completes.</summary>
    private RampTestWatch? rampWatch;

    public FtpEstimate? FtpPrompt { get; private set; }

    private DateTimeOffset? workoutStartDate;
    private double? workoutLastTick;
    private double? lastTelemetry;
    private double? lastTreadmillData;
    private double? lastHeartRate;
    private bool loggedFootpodSkip;
    private WorkoutRecording? recording;

    /// <summary>Adjust the ERG target, relative during a plan.</summary>
    public void AdjustErgTarget(int delta)
    {
        if (!ErgEngaged) return;
        // In a free ride the target moves by the delta itself and is clamped at zero. For example,
        // 30 W adjusted by -50 gives 0 W. During a plan, the delta goes into the plan driver's
        // offset instead.
        if (Plan is not { } plan) { SetTargetPower(Math.Max(ErgTargetWatts + delta, 0)); return; }

        ErgOffsetWatts = planErg.AdjustOffset(delta);
        ApplyPlanErgNow(plan);
    }

    /// <summary>
    /// Whether the machine is working: fresh telemetry and a nonzero reading for the
    /// workout's sport.
    /// </summary>
    private bool EngineIsRunning(double now)
    {
        if (Snapshot.WorkoutMode is not { } mode) return false;
        // Telemetry older than 3 s counts as stopped, whatever the last reading said.
        if (lastTelemetry is not { } at || now - at > TelemetryTimeout) return false;
        return mode switch
        {
            WorkoutMode.Running => Snapshot.HasPace && Snapshot.SpeedMps > 0,
            WorkoutMode.Biking => Snapshot.HasPower && Snapshot.PowerWatts > 0,
            _ => Snapshot.HasHeartRate && Snapshot.HeartRateBpm > 0,
        };
    }

    public SensorStore(Dispatcher dispatcher)
    {
        this.dispatcher = dispatcher;

        // Lives on the store so it keeps ticking off the workout page.
        workoutTimer = new DispatcherTimer(DispatcherPriority.Normal, dispatcher)
        {
            Interval = TimeSpan.FromSeconds(0.5),
        };
        workoutTimer.Tick += (_, _) => TickWorkout();

        // Keeps the age-out running off the workout, or the Setup cards never clear their values
        // when the trainer goes quiet.
        readoutTimer = new DispatcherTimer(DispatcherPriority.Normal, dispatcher)
        {
            Interval = TimeSpan.FromSeconds(0.5),
        };
        readoutTimer.Tick += (_, _) => RefreshReadouts();
        readoutTimer.Start();
    }

    /// <summary>Finds the Bluetooth LE adapter and follows its radio.</summary>
    public async void StartBluetooth()
    {
        try
        {
            var adapter = await BluetoothAdapter.GetDefaultAsync();
            if (adapter is null || !adapter.IsLowEnergySupported)
            {
                Status = "Bluetooth unavailable (no Bluetooth LE adapter)";
                return;
            }
            try
            {
                var details = await DeviceInformation.CreateFromIdAsync(adapter.DeviceId);
                BluetoothAdapterName = details.Name;
            }
            catch
            {
                BluetoothAdapterName = null;
            }
            radio = await adapter.GetRadioAsync();
            if (radio is not null) radio.StateChanged += (_, _) =>
                dispatcher.BeginInvoke(RadioChanged);
            RadioChanged();
        }
        catch (Exception ex)
        {
            Status = $"Bluetooth unavailable ({ex.Message})";
        }
    }

    private Radio? radio;
    private bool bluetoothReady;

    private void RadioChanged()
    {
        // With no radio object the adapter is treated as ready, so a missing radio never blocks
        // scanning.
        var ready = radio is null || radio.State == RadioState.On;
        // The first call always goes through, because Status still holds its starting text. After
        // that, only a real change between ready and not ready updates the status and starts a
        // scan.
        if (ready == bluetoothReady && Status != "Bluetooth starting…") return;
        bluetoothReady = ready;
        Status = ready
            ? "Ready"
            : $"Bluetooth unavailable ({radio?.State.ToString().ToLowerInvariant() ?? "off"})";
        if (ready) Scan();
    }

    /// <summary>True once the Bluetooth radio has reported it is on.</summary>
    public bool BluetoothReady => bluetoothReady;

    /// <summary>Releases every link and stops the scan. Called once on quit.</summary>
    public void Shutdown()
    {
        StopWatcher();
        foreach (var link in links.Values) link.Release();
        links.Clear();
        ConnectedIds.Clear();
        controlPoint = null;
        controlLink = null;
        ErgAvailable = false;
        ErgEngaged = false;
        workoutTimer.Stop();
    }

    /// <summary>
    /// Releases the ERG control point before exit. The stop command is a confirmed write,
    /// sent while the link is still up; the brief wait lets the trainer act on it before
    /// the connections are released. BLE links are owned by the process, so without this
    /// the last target power value would persist on the trainer after the app exits.
    /// </summary>
    public async Task QuitTeardown()
    {
        // The stop is sent only when this app holds a control point. Other links are released
        // without any command.
        if (ErgAvailable && controlPoint is not null)
        {
            ErgStatus = "Stopping ERG…";
            Send(MisavoMethods.EncodeStop());
        }
        SessionLog.Shared.Info("app", $"Quitting — releasing {links.Count} link(s)");
        // The 400 ms wait gives the stop command, sent just above without being awaited, time to
        // reach the trainer before Shutdown releases every link.
        await Task.Delay(400);
        Shutdown();
    }

    // -------- discovery

    /// <summary>
    /// Newest registered watcher, or null. The watcher owns the radio while running, so
    /// it has to be stopped before a link can connect.
    /// </summary>
    private BluetoothLEAdvertisementWatcher? watcher;

    /// <summary>Starts a scan. Devices already held by a link stay in the list.</summary>
    public void Scan()
    {
        if (!bluetoothReady) return;
        // Peripherals this app is linked to survive a rescan. All others must be rediscovered.
        Peripherals.RemoveAll(p => !ConnectedIds.Contains(p.Address));
        SystemConnected.Clear();
        advertised.Clear();
        rememberedTried.Clear();
        Status = "Scanning…";
        _ = ListSystemConnected();
        StopWatcher();
        var newWatcher = new BluetoothLEAdvertisementWatcher
        {
            // Active scanning asks peripherals for their scan-response data,
            // which is where most carry their name.
            ScanningMode = BluetoothLEScanningMode.Active,
        };
        watcher = newWatcher;
        newWatcher.Received += (_, args) =>
        {
            var services = args.Advertisement.ServiceUuids.Select(uuid => uuid.ToString()).ToArray();
            var name = args.Advertisement.LocalName;
            var address = args.BluetoothAddress;
            var rssi = args.RawSignalStrengthInDBm;
            // The advertisement values are read on the watcher's thread, and only those copies are
            // handed to the UI thread.
            dispatcher.BeginInvoke(() => Discovered(address, string.IsNullOrWhiteSpace(name) ? null : name, services, rssi));
        };
        newWatcher.Stopped += (_, args) =>
        {
            if (args.Error != BluetoothError.Success)
                dispatcher.BeginInvoke(() => Status = $"Bluetooth unavailable ({args.Error})");
        };
        try
        {
            newWatcher.Start();
        }
        catch (Exception ex)   // adapter off, removed or claimed
        {
            Status = $"Bluetooth unavailable ({ex.Message})";
        }
        NotifyChanged();
    }

    private void StopWatcher()
    {
        if (watcher is null) return;
        try { watcher.Stop(); } catch { }
        watcher = null;
    }

    /// <summary>Peripherals the system already holds a connection to.</summary>
    private async Task ListSystemConnected()
    {
        try
        {
            var found = await DeviceInformation.FindAllAsync(
                BluetoothLEDevice.GetDeviceSelectorFromConnectionStatus(BluetoothConnectionStatus.Connected));
            foreach (var info in found)
            {
                using var device = await BluetoothLEDevice.FromIdAsync(info.Id);
                if (device is null) continue;
                var address = device.BluetoothAddress;
                var name = string.IsNullOrWhiteSpace(device.Name) ? info.Name : device.Name;
                await dispatcher.InvokeAsync(() =>
                {
                    SystemConnected.Add(address);
                    if (Peripherals.All(p => p.Address != address))
                        Peripherals.Add(new Peripheral(address, name));
                    ReconnectRemembered(address);
                    NotifyChanged();
                });
            }
        }
        catch (Exception ex)
        {
            SessionLog.Shared.Warn("ble", $"Cannot list connected devices: {ex.Message}");
        }
    }

    /// <summary>Service UUIDs each address has advertised during the current scan.</summary>
    private readonly Dictionary<ulong, HashSet<string>> advertised = [];

    private void Discovered(ulong address, string? name, string[] services, short rssi)
    {
        var existing = Peripherals.FirstOrDefault(p => p.Address == address);
        if (existing is not null)
        {
            // A device whose first packets carried no name gets one later, once the
            // scan response arrives.
            if (name is not null && existing.Name != name) { existing.Name = name; NotifyChanged(); }
            ReconnectRemembered(address);   // the remembered device may appear after launch
            return;
        }

        // Accumulate over the whole scan. A heart-rate monitor can enumerate its service
        // across several advertising packets, and accepting on the first one means missing it.
        if (!advertised.TryGetValue(address, out var advertisedServices))
            advertised[address] = advertisedServices = [];
        // Services are unioned across packets from the same scan, so acceptance can succeed on a
        // later packet after an earlier one was rejected.
        advertisedServices.UnionWith(services);

        // A remembered peripheral is auto-connected from the scan; show-all gives the
        // manual connect path for everything else.
        if (!remembered.Contains(address) && !MisavoMethods.DeviceAccepted(name, [.. advertisedServices], Settings.GetBool(ShowAllKey, false)))
            return;

        var found = new Peripheral(address, name);
        Peripherals.Add(found);
        SessionLog.Shared.Info("ble", $"Found {name ?? "unnamed"} ({found.ShortId}, RSSI {rssi})");
        ReconnectRemembered(address);
        NotifyChanged();
    }

    /// <summary>Connects a remembered device the moment it advertises, at most once a session.</summary>
    private void ReconnectRemembered(ulong address)
    {
        // rememberedTried.Add is false once an address has been tried. Scan clears that set, so
        // each remembered device gets at most one automatic attempt per scan.
        if (!remembered.Contains(address) || links.ContainsKey(address)
            || !rememberedTried.Add(address)) return;
        var peripheral = Peripherals.FirstOrDefault(p => p.Address == address);
        if (peripheral is null) return;
        SessionLog.Shared.Info("ble", $"Reconnecting {peripheral.DisplayName} from last session");
        Connect(peripheral, keepScanning: true);
    }

    private void SaveRemembered() =>
        Settings.Set(RememberedKey, remembered.OrderBy(address => address).ToList());

    /// <summary>
    /// Every listed peripheral with how it is linked: this app's own links first, then
    /// system-held connections, then the rest, each group by name.
    /// </summary>
    public IEnumerable<(Peripheral Peripheral, DeviceLink Link)> ListedDevices =>
        Peripherals
            .Select(p => (
                Peripheral: p,
                Link: ConnectedIds.Contains(p.Address) ? DeviceLink.Mine
                    : SystemConnected.Contains(p.Address) ? DeviceLink.HeldByOther
                    : DeviceLink.Available))
            .OrderBy(entry => 2 - (int)entry.Link)
            .ThenBy(entry => entry.Peripheral.Name ?? "", StringComparer.CurrentCultureIgnoreCase);

    /// <summary>The names behind <see cref="ListedDevices"/> that this app holds links to.</summary>
    public string[] ConnectedDeviceNames =>
        [.. from entry in ListedDevices where entry.Link == DeviceLink.Mine select entry.Peripheral.DisplayName];

    // -------- connection

    /// <summary>
    /// Connects to a discovered peripheral and subscribes to every characteristic from
    /// the standard services we understand it to carry.
    /// </summary>
    public async void Connect(Peripheral peripheral, bool keepScanning = false)
    {
        if (links.ContainsKey(peripheral.Address)) return;
        if (!keepScanning) StopWatcher();
        if (remembered.Add(peripheral.Address)) SaveRemembered();
        var link = new BleLink(peripheral);
        // The link is registered before the first await. A second Connect for the same address
        // then returns at the check above, and the "superseded" checks below can tell whether this
        // attempt is still the current one.
        links[peripheral.Address] = link;
        ConnectedIds.Add(peripheral.Address);
        Equipment.Connecting(EquipmentId(peripheral), peripheral.Name, Now);
        Status = $"Connecting to {peripheral.DisplayName}…";

        try
        {
            var device = await BluetoothLEDevice.FromBluetoothAddressAsync(peripheral.Address)
                         ?? throw new InvalidOperationException("the device did not answer");
            link.Device = device;
            if (string.IsNullOrWhiteSpace(peripheral.Name) && !string.IsNullOrWhiteSpace(device.Name))
                peripheral.Name = device.Name;
            device.ConnectionStatusChanged += (sender, _) =>
            {
                var connected = sender.ConnectionStatus == BluetoothConnectionStatus.Connected;
                dispatcher.BeginInvoke(() => LinkStatusChanged(link, connected));
            };

            // Uncached forces discovery over the radio; the Windows service cache may hold nothing.
            var services = await device.GetGattServicesAsync(BluetoothCacheMode.Uncached);
            // If the link was removed while service discovery was pending, this attempt is
            // abandoned and its device is released rather than left open.
            if (!links.ContainsKey(peripheral.Address)) { link.Release(); return; }   // superseded
            if (services.Status != GattCommunicationStatus.Success)
                throw new InvalidOperationException(services.Status == GattCommunicationStatus.AccessDenied
                    ? "access denied"
                    : $"service discovery failed ({services.Status})");
            Status = $"Connected: {peripheral.DisplayName}";
            if (linkWatch.LinkUp(EquipmentId(peripheral), Now) is { } outage)
            {
                SessionLog.Shared.Info("ble", $"Reconnected {peripheral.DisplayName} after {outage:0} s");
                Status = $"Reconnected: {peripheral.DisplayName}";
            }

            Equipment.Connected(EquipmentId(peripheral), peripheral.Name, Now);
            Equipment.Services(EquipmentId(peripheral), services.Services.Select(service => service.Uuid.ToString()).ToArray());
            foreach (var service in services.Services)
            {
                if (!BleUuid.Wanted.TryGetValue(service.Uuid, out var wanted)) { service.Dispose(); continue; }
                link.Services.Add(service);
                await SetUpService(link, service, wanted);
            }
            link.Ready = true;
            if (device.ConnectionStatus != BluetoothConnectionStatus.Connected)
                SessionLog.Shared.Warn("ble", $"{peripheral.DisplayName} reports disconnected after setup");
        }
        catch (Exception ex)
        {
            // An exception from an attempt whose link is already gone is dropped, so it cannot
            // clear a newer link.
            if (!links.ContainsKey(peripheral.Address)) return;                        // superseded
            Equipment.ConnectFailed(EquipmentId(peripheral));
            // When the supervisor returns a retry wait, the link is removed before the delay.
            // Otherwise the retry's Connect would stop at the ContainsKey check.
            if (linkWatch.ConnectFailed(EquipmentId(peripheral), Now) is { } wait)
            {
                links.Remove(peripheral.Address);
                link.Release();
                await Task.Delay(TimeSpan.FromSeconds(wait));
                // The retry runs only if the supervisor is still waiting on this device and no
                // other path has reconnected it during the delay. A device given up on or let go
                // meanwhile, and not reconnected, is no longer listed as linked.
                if (linkWatch.IsWaiting(EquipmentId(peripheral)) && !links.ContainsKey(peripheral.Address))
                    Connect(peripheral);
                else if (!links.ContainsKey(peripheral.Address)) { ConnectedIds.Remove(peripheral.Address); NotifyChanged(); }
            }
            else
            {
                ClearPeripheralConnection(peripheral, $"Connection failed: {ex.Message}");
                // A failed connect can be the last machine of a running workout. The supervisor
                // decides from the remaining link count whether the workout ends.
                if (Snapshot.WorkoutActive && linkWatch.WorkoutShouldEnd((uint)links.Count)) StopWorkout();
            }
        }
    }

    /// <summary>
    /// Subscribes to each wanted characteristic and performs the one-shot reads (device info,
    /// the Fitness Machine feature flags).
    /// </summary>
    private async Task SetUpService(BleLink link, GattDeviceService service, Guid[] wanted)
    {
        var name = link.Peripheral.DisplayName;
        var result = await service.GetCharacteristicsAsync(BluetoothCacheMode.Uncached);
        if (result.Status != GattCommunicationStatus.Success)
        {
            SessionLog.Shared.Warn("ble", $"{name}: characteristics of {service.Uuid} unavailable ({result.Status})");
            return;
        }

        // Identity lines decide what the machine may do: a Zwift Ride Controller advertises the
        // fitness machine service too, and writing ERG to it would discard every request.
        var machineData = result.Characteristics.Select(c => c.Uuid).ToHashSet();
        foreach (var characteristic in result.Characteristics.Where(c => wanted.Contains(c.Uuid)))
        {
            var properties = characteristic.CharacteristicProperties;

            if (BleUuid.DeviceInfoFields.TryGetValue(characteristic.Uuid, out var field))
            {
                await ReadDeviceInfo(link, characteristic, field);
                continue;
            }

            var notifies = properties.HasFlag(GattCharacteristicProperties.Notify);
            var indicates = properties.HasFlag(GattCharacteristicProperties.Indicate);
            if (notifies || indicates)
            {
                var uuid = characteristic.Uuid;
                TypedEventHandler<GattCharacteristic, GattValueChangedEventArgs> handler = (_, args) =>
                {
                    CryptographicBuffer.CopyToByteArray(args.CharacteristicValue, out byte[] bytes);
                    // A null copy becomes an empty array, so Received never sees null bytes.
                    dispatcher.BeginInvoke(() => Received(uuid, bytes ?? [], link.Peripheral));
                };
                characteristic.ValueChanged += handler;
                // The handler is recorded before the descriptor write, so Release can detach it
                // even when the write throws.
                link.Subscribed.Add((characteristic, handler));   // before the writes: detached before Close
                try
                {
                    var status = await characteristic.WriteClientCharacteristicConfigurationDescriptorAsync(
                        notifies ? GattClientCharacteristicConfigurationDescriptorValue.Notify
                                 : GattClientCharacteristicConfigurationDescriptorValue.Indicate);
                    if (status == GattCommunicationStatus.Success)
                        SessionLog.Shared.Info("ble", $"{name}: subscribed to {ShortUuid(uuid)}");
                    else
                        SessionLog.Shared.Warn("ble", $"{name}: subscribing to {ShortUuid(uuid)} failed ({status})");
                }
                catch (Exception ex)
                {
                    SessionLog.Shared.Warn("ble", $"{name}: subscribing to {ShortUuid(uuid)} failed: {ex.Message}");
                }
            }

            if (characteristic.Uuid == BleUuid.FitnessMachineControlPoint)
                MarkControlPoint(characteristic, link, machineData);            // sets controlLink

            if (characteristic.Uuid == BleUuid.ZwiftAsync) rideControllers.Add(link.Peripheral.Address);

            if (characteristic.Uuid == BleUuid.ZwiftSyncRx)
            {
                try
                {
                    var option = properties.HasFlag(GattCharacteristicProperties.WriteWithoutResponse)
                        ? GattWriteOption.WriteWithoutResponse : GattWriteOption.WriteWithResponse;
                    await characteristic.WriteValueWithResultAsync(
                        CryptographicBuffer.CreateFromByteArray(MisavoMethods.ZwiftRideHandshake()), option);
                    SessionLog.Shared.Info("ble", $"{name}: sent RideOn");
                }
                catch (Exception ex)
                {
                    SessionLog.Shared.Warn("ble", $"{name}: RideOn failed: {ex.Message}");
                }
            }
        }
    }

    private async Task ReadDeviceInfo(BleLink link, GattCharacteristic characteristic, DeviceInfoField field)
    {
        if (!characteristic.CharacteristicProperties.HasFlag(GattCharacteristicProperties.Read)) return;
        try
        {
            var result = await characteristic.ReadValueAsync(BluetoothCacheMode.Uncached);
            if (result.Status != GattCommunicationStatus.Success) return;
            CryptographicBuffer.CopyToByteArray(result.Value, out var bytes);
            bytes ??= [];
            await dispatcher.InvokeAsync(() =>
            {
                Equipment.DeviceInfo(EquipmentId(link.Peripheral), field, bytes);
                SessionLog.Shared.Info("ble", $"{link.Peripheral.DisplayName}: {field} \"{System.Text.Encoding.UTF8.GetString(bytes).Trim('\0', ' ')}\"");
            });
        }
        catch (Exception ex)
        {
            SessionLog.Shared.Warn("ble", $"{link.Peripheral.DisplayName}: reading {field} failed: {ex.Message}");
        }
    }

    private void Received(Guid characteristic, byte[] bytes, Peripheral from)
    {
        if (characteristic == BleUuid.FitnessMachineControlPoint)
        {
            HandleControlResponse(bytes, from);
            return;
        }
        if (characteristic == BleUuid.ZwiftAsync) { ConsumeRideControls(bytes, from); return; }
        Consume(bytes, characteristic, from);
    }

    /// <summary>
    /// Link-level state change. Losing a machine for any reason destroys everything
    /// that targets it, so the trainer's ERG state cannot outlive its link.
    /// </summary>
    private void LinkStatusChanged(BleLink link, bool connected)
    {
        // Only a drop matters here. It is ignored before setup finishes (Ready false) and for
        // links already removed, so a link that has been cleared is never cleared twice.
        if (connected || !link.Ready || !links.ContainsKey(link.Peripheral.Address)) return;
        SessionLog.Shared.Warn("ble", $"{link.Peripheral.DisplayName} dropped");
        ClearPeripheralConnection(link.Peripheral, "Disconnected", dropped: true);
    }

    private void MarkControlPoint(GattCharacteristic characteristic, BleLink link, HashSet<Guid> machineData)
    {
        // By identity, not by presence: a machine that isn't a bike trainer may still
        // advertise the fitness machine control point.
        var name = link.Peripheral.Name ?? "";
        // Skips fitness machines that advertise the control point but carry non-bike data or have
        // this name. Control stays unset, and so does ErgAvailable.
        if (machineData.Overlaps(BleUuid.NotBikes) || name.Contains("kickr run", StringComparison.OrdinalIgnoreCase))
        {
            SessionLog.Shared.Info("erg", $"{(name.Length > 0 ? name : "Machine")} isn't a bike trainer: not taking control");
            return;
        }
        var properties = characteristic.CharacteristicProperties;
        if (!properties.HasFlag(GattCharacteristicProperties.Write) &&
            !properties.HasFlag(GattCharacteristicProperties.WriteWithoutResponse)) return;
        controlPoint = characteristic;
        controlLink = link;
        ErgAvailable = true;
        ErgStatus = "Trainer control available — request control to start";
        // A workout picked before the trainer's service resolved could not request control
        // then: ERG must follow the connection, not the order things happen in.
        if (Snapshot.WorkoutActive && Snapshot.WorkoutMode == WorkoutMode.Biking)
        {
            // A plan that uses ERG asks for control as soon as the control point appears. A free
            // ride only resumes ERG if a manual target was active when the trainer dropped.
            if (Plan?.UsesErg() == true)
            {
                RequestErgControl();
            }
            else if (linkWatch.TakeResumeManualErg())
            {
                // A manual ERG target that was on before the trainer dropped resumes now.
                RequestErgControl();
                // ErgEngaged is set before SetTargetPower so the resumed target counts as engaged.
                ErgEngaged = true;
                SetTargetPower(ErgTargetWatts);
            }
        }
        NotifyChanged();
    }

    /// <summary>Writes one command to the trainer's control point, with response.</summary>
    private async void Send(byte[] command)
    {
        if (controlPoint is not { } characteristic)
        {
            ErgStatus = "Trainer control unavailable";
            return;
        }
        try
        {
            var result = await characteristic.WriteValueWithResultAsync(
                CryptographicBuffer.CreateFromByteArray(command), GattWriteOption.WriteWithResponse);
            if (result.Status != GattCommunicationStatus.Success)
                SessionLog.Shared.Warn("erg", $"Control point write failed ({result.Status})");
        }
        catch (Exception ex)
        {
            SessionLog.Shared.Warn("erg", "Control point write failed: " + ex.Message);
        }
    }

    private static string ShortUuid(Guid uuid)
    {
        var text = uuid.ToString().ToUpperInvariant();
        // Only UUIDs on the standard Bluetooth base are shortened. For example,
        // 0000180D-0000-1000-8000-00805F9B34FB becomes "180D", and any other UUID is returned in
        // full.
        if (!text.EndsWith("-0000-1000-8000-00805F9B34FB") || !text.StartsWith("0000")) return text;
        return text.Substring(4, 4);
    }

    // -------- ERG control

    private GattCharacteristic? controlPoint;
    private BleLink? controlLink;

    private bool HasControlPoint => controlPoint is not null;
    public bool ErgAvailable { get; private set; }
    public bool ErgEngaged { get; private set; }
    public int ErgTargetWatts { get; private set; } = 150;

    public int ErgOffsetWatts { get; private set; }

    /// <summary>Gear 1..Count, Zwift's ten by default; ↑ eases the grade.</summary>
    public int Gear { get; private set; } = (int)MisavoMethods.VirtualGearDefault();

    private double? trainerSpeedMps;
    private double? simGrade;
    private double simSentAt = double.NegativeInfinity;

    private bool? ergManualOverride;
    private readonly PlanErgDriver planErg = new();

    /// <summary>
    /// Virtual gearing applies outside a workout or on a ride, while ERG is off on a trainer
    /// with a control point.
    /// </summary>
    public bool GearingActive =>
        Snapshot.WorkoutActive && Snapshot.WorkoutMode != WorkoutMode.Biking ? false
        : ErgAvailable && HasControlPoint ? !ErgEngaged : false;

    /// <summary>Moves the virtual gear and sends its grade at once, past the rate limit.</summary>
    public void ShiftGear(int delta)
    {
        if (!GearingActive) return;
        // The gear is clamped to 1..VirtualGearCount. Shifting down from gear 1 leaves the gear at
        // 1 and sends nothing.
        var next = Math.Clamp(Gear + delta, 1, (int)MisavoMethods.VirtualGearCount());
        if (next == Gear) return;
        Gear = next;
        UpdateGearing(Now, force: true);
        NotifyChanged();
    }

    /// <summary>
    /// Reports the gear's grade only once it has moved at least 0.1, at most once a second,
    /// unless forced.
    /// </summary>
    private void UpdateGearing(double now, bool force = false)
    {
        if (!GearingActive) { simGrade = null; return; }
        // Uses the trainer's reported speed when it has one. Otherwise speed is derived from
        // power, and zero power is used when there is none.
        var speed = trainerSpeedMps ?? MisavoMethods.VirtualSpeedMps(Snapshot.HasPower ? Snapshot.PowerWatts : 0);
        var grade = MisavoMethods.VirtualGearGrade((byte)Gear, speed);
        // The first send after gearing turns on always goes out. After that, an unforced update is
        // skipped unless the grade moved by 0.1 or more and at least a second has passed since the
        // last send.
        if (simGrade is { } prev &&
            (!force && (Math.Abs(grade - prev) < 0.1 || now - simSentAt < 1.0))) return;
        // Control is requested before the first simulation write. A null simGrade marks gearing as
        // off.
        if (simGrade is null)
        {
            Send(MisavoMethods.EncodeRequestControl());
            SessionLog.Shared.Info("erg", $"Virtual gearing on, gear {Gear}");
        }
        Usage.GearingWritten();
        if (controlLink is not null) Equipment.ControlSent(EquipmentId(controlLink.Peripheral), EquipmentRole.Gearing, now);

        Send(MisavoMethods.EncodeSetSimulation(grade));
        simGrade = grade;
        simSentAt = now;
    }

    private void EndGearing()
    {
        // Does nothing when gearing never sent a grade. The zero grade is written only while a
        // control point exists.
        if (simGrade is null) return;
        if (HasControlPoint) Send(MisavoMethods.EncodeSetSimulation(0));
        simGrade = null;
    }

    /// <summary>Ask permission to command the trainer. Plan start and manual engage both use it.</summary>
    public void RequestErgControl()
    {
        ErgStatus = "Requesting control…";
        Send(MisavoMethods.EncodeRequestControl());
    }

    public void SetTargetPower(int watts)
    {
        ErgStatus = $"Setting target to {watts} W…";
        ErgTargetWatts = watts;
        if (Snapshot.WorkoutActive) Usage.ErgWritten();
        if (controlLink is not null) Equipment.ControlSent(EquipmentId(controlLink.Peripheral), EquipmentRole.Erg, Now);
        Send(MisavoMethods.EncodeSetTargetPower(watts));
        NotifyChanged();
    }

    public void StopErg()
    {
        ErgStatus = "Stopping ERG…";
        ErgEngaged = false;
        Send(MisavoMethods.EncodeStop());
        NotifyChanged();
    }

    /// <summary>
    /// Turns the trainer's ERG control on or off. In a plan this is a manual override.
    /// </summary>
    public void ToggleErgEngaged()
    {
        if (!Snapshot.WorkoutActive || Snapshot.WorkoutMode != WorkoutMode.Biking) return;

        if (Plan is not { } plan)
        {
            if (ErgEngaged) StopErg();
            else { RequestErgControl(); ErgEngaged = true; SetTargetPower(ErgTargetWatts); }
            return;
        }

        // The override is the opposite of the current engagement, so each press flips it whatever
        // the plan itself would do.
        ergManualOverride = !ErgEngaged;
        // Engaging commands the trainer from here on, so control must be asked for first; holding
        // the target off in silence would leave the button doing nothing at all.
        if (ergManualOverride == true) RequestErgControl();
        ApplyPlanErgNow(plan);
    }

    private void Apply(ErgAction action)
    {
        switch (action)
        {
            case ErgAction.SetTarget t:
                ErgEngaged = true;
                SetTargetPower(t.Watts);
                break;
            case ErgAction.Release r:
                ErgEngaged = false;
                if (HasControlPoint) { Send(MisavoMethods.EncodeStop()); ErgStatus = r.Reason; }
                break;
        }
    }

    private void ReleaseErg(string reason)
    {
        Apply(planErg.Release(reason));
        // The plan driver may not know about a manually engaged ERG, so anything still engaged
        // after its release is stopped here.
        if (ErgEngaged) { StopErg(); ErgStatus = reason; }
    }

    private void ApplyPlanErgNow(WorkoutPlan plan)
    {
        var cursor = plan.Cursor(Snapshot.WorkoutEngineElapsed, Snapshot.DistanceMeters);
        Apply(planErg.Action(cursor, plan.Sport(), Snapshot.EngineRunning, ergManualOverride, Now));
        NotifyChanged();
    }

    private void ClearPlanReadout()
    {
        Snapshot.PlanActive = false;
        Snapshot.PlanName = "";
        Snapshot.PlanStepName = "";
        Snapshot.PlanStepIndex = 0;
        Snapshot.PlanStepCount = 0;
        Snapshot.PlanTarget = 0;
        Snapshot.PlanNextTarget = null;
        Snapshot.PlanRemaining = 0;
        Snapshot.PlanRemainingMeters = null;
        Snapshot.PlanStepFraction = 0;
        Snapshot.PlanFinished = false;
        Snapshot.PlanHideClock = false;
        Snapshot.PlanRemainingOverall = 0;
        Snapshot.PlanOverallFraction = 0;
        Snapshot.PlanSteps = [];
    }

    public async void PushPendingWorkout()
    {
        if (PendingPush is not { } recording) return;
        var config = PushConfig.Load();
        // No silent placeholder destination: see WorkoutPushClient.NotConfiguredMessage.
        if (config is null) { PushStatus = WorkoutPushClient.NotConfiguredMessage; return; }

        var payload = recording.Payload();
        PushStatus = $"Sending {payload.Samples.Length} samples…";
        try
        {
            PushStatus = await new WorkoutPushClient(config).Send(payload);
            PendingPush = null;
            NotifyChanged();
        }
        catch (Exception ex)
        {
            PushStatus = ex.Message;
            SessionLog.Shared.Error("push", "Push failed: " + ex.Message);
        }
    }

    /// <summary>Discards the last finished workout without uploading it.</summary>
    public void DiscardPendingPush()
    {
        PendingPush = null;
        PushStatus = "";
        NotifyChanged();
    }

    // -------- shared property state

    private void Consume(byte[] bytes, Guid characteristic, Peripheral from)
    {
        var s = Snapshot;
        var now = Now;

        void Received(EquipmentRole role) => Equipment.Reading(EquipmentId(from), role, now);

        try
        {
            if (characteristic == BleUuid.TreadmillData)
            {
                var data = MisavoMethods.DecodeTreadmillData(bytes);
                // Treadmill data also stamps lastTreadmillData, which keeps footpod pace and
                // distance suppressed for TelemetryTimeout seconds.
                lastTelemetry = lastTreadmillData = Now;
                s.SpeedMps = data.SpeedMps ?? 0;
                s.HasPace = true;
                s.InclinePercent = data.InclinePercent ?? 0;
                s.HasIncline = true;
                TrackDistance(data.DistanceMeters);
                Received(EquipmentRole.Speed);
                Received(EquipmentRole.Incline);
                if (data.DistanceMeters is not null) Received(EquipmentRole.Distance);
                // A zero power or heart-rate value in treadmill data is treated as absent and does
                // not overwrite another sensor's value.
                if (data.PowerWatts is { } watts and not 0) { SetPower(watts); Received(EquipmentRole.Power); }
                if (data.HeartRateBpm is { } bpm and not 0) { SetHeartRate(bpm); Received(EquipmentRole.HeartRate); }
            }
            else if (characteristic == BleUuid.IndoorBikeData)
            {
                var data = MisavoMethods.DecodeIndoorBikeData(bytes);
                lastTelemetry = Now;
                // A trainer that splits its data over packets sends speed in only one of them.
                trainerSpeedMps = data.SpeedMps ?? trainerSpeedMps;
                // Outside a workout, gearing follows each bike packet. During a workout,
                // TickWorkout drives it instead.
                if (!s.WorkoutActive) UpdateGearing(Now);
                if (data.PowerWatts is { } watts) { SetPower(watts); Received(EquipmentRole.Power); }
                if (data.CadenceRpm is { } rpm) { s.CadenceRpm = rpm; s.HasCadence = true; Received(EquipmentRole.Cadence); }
                if (data.HeartRateBpm is { } bpm and not 0) { SetHeartRate(bpm); Received(EquipmentRole.HeartRate); }
            }
            else if (characteristic == BleUuid.RunningMeasurement)
            {
                var data = MisavoMethods.DecodeRunningSpeedCadence(bytes);
                lastTelemetry = Now;
                if (data.CadenceSpm != 0) { s.CadenceRpm = data.CadenceSpm; s.HasCadence = true; Received(EquipmentRole.Cadence); }
                // A trainer's own treadmill data both supersedes the footpod's pace and carries
                // the odometer the footpod also reports; only genuine footpods fall through to it.
                if (lastTreadmillData is { } treadmillAt && Now - treadmillAt < TelemetryTimeout)
                {
                    if (!loggedFootpodSkip)
                    {
                        loggedFootpodSkip = true;
                        SessionLog.Shared.Info("ble", "Treadmill data present: footpod pace and distance ignored, cadence kept");
                    }
                }
                else
                {
                    s.SpeedMps = data.SpeedMps;
                    s.HasPace = true;
                    TrackDistance(data.DistanceMeters);
                    Received(EquipmentRole.Footpod);
                }
            }
            else if (characteristic == BleUuid.HeartRateMeasurement)
            {
                var data = MisavoMethods.DecodeHeartRate(bytes);
                lastTelemetry = Now;
                SetHeartRate(data.Bpm);
                Received(EquipmentRole.HeartRate);
            }
            else if (characteristic == BleUuid.CyclingPowerMeasurement)
            {
                var data = MisavoMethods.DecodeCyclingPower(bytes);
                lastTelemetry = Now;
                SetPower(data.PowerWatts);
                Received(EquipmentRole.Power);
            }
            else if (characteristic == BleUuid.CyclingSpeedMeasurement)
            {
                var data = MisavoMethods.DecodeCyclingCadence(bytes);
                lastTelemetry = Now;
                if (data.CadenceRpm is { } rpm && rpm != 0) { s.CadenceRpm = rpm; s.HasCadence = true; Received(EquipmentRole.Cadence); }
            }
            else return;
        }
        catch (DecodeException)
        {
            return;
        }
        NotifyChanged();
    }

    /// <summary>
    /// Keeps the raw watts and feeds the smoother that drives the displayed power.
    /// </summary>
    private void SetPower(double watts)
    {
        // The raw watts are kept for recording and for the running check. Only the display value
        // is smoothed.
        Snapshot.PowerWatts = watts;
        Snapshot.HasPower = true;
        powerSmoother.Add(Now, watts);
        Snapshot.PowerDisplayWatts = powerSmoother.Watts(Now);
    }

    private void SetHeartRate(double bpm)
    {
        Snapshot.HeartRateBpm = bpm;
        Snapshot.HasHeartRate = true;
        lastHeartRate = Now;
    }

    /// <summary>
    /// Raises <see cref="Changed"/> once per dispatcher pass, however many values changed
    /// before it runs.
    /// </summary>
    public void NotifyChanged()
    {
        // Raises at most one Changed per dispatcher pass. The flag is cleared before handlers run,
        // so a change made inside a handler schedules a new pass.
        if (changePending) return;
        changePending = true;
        dispatcher.BeginInvoke(DispatcherPriority.Background, () =>
        {
            changePending = false;
            Changed?.Invoke();
        });
    }

    /// <summary>
    /// Ages values out and fades the smoothed power toward zero after a stop, so the
    /// display settles instead of sticking at whatever the last packet said.
    /// </summary>
    private void RefreshReadouts()
    {
        var s = Snapshot;
        var changed = false;
        if (s.HasPower)
        {
            // Every tick, not on change: coasting to zero must keep moving long after the
            // trainer has gone quiet.
            var smoothed = powerSmoother.Watts(Now);
            // Display power is recomputed every tick, so it fades after packets stop instead of
            // freezing at the last value.
            changed |= smoothed != s.PowerDisplayWatts;
            s.PowerDisplayWatts = smoothed;
        }
        // After 3 s with no heart rate, the value drops to zero while HasHeartRate stays set.
        if (lastHeartRate is { } hrAt && Now - hrAt > TelemetryTimeout)
        {
            s.HeartRateBpm = 0;
            lastHeartRate = null;
            changed = true;
        }
        if (changed) NotifyChanged();
    }

    /// <summary>Forget the reading once the link is known to have dropped.</summary>
    private void ResetTelemetry()
    {
        // Clearing the Has flags hides every reading until new data arrives.
        Snapshot.HasPace = Snapshot.HasIncline = Snapshot.HasPower = Snapshot.HasCadence = Snapshot.HasHeartRate = Snapshot.HasDistance = false;
        Snapshot.SpeedMps = Snapshot.InclinePercent = Snapshot.PowerWatts = Snapshot.PowerDisplayWatts = Snapshot.CadenceRpm = Snapshot.HeartRateBpm = 0;
        powerSmoother.Reset();
        lastHeartRate = null;
        // The distance tracker decides what distance survives a lost link, depending on whether a
        // workout is running.
        Snapshot.DistanceMeters = distance.LinkLost(Snapshot.WorkoutActive);
        lastTelemetry = null;
    }

    /// <summary>
    /// Drops a peripheral's link and everything that targets it, and either reconnects it
    /// or reports the message.
    /// </summary>
    private void ClearPeripheralConnection(Peripheral peripheral,
        string message, bool dropped = false)
    {
        // A peripheral without a link returns at once, so repeated calls for one peripheral do
        // nothing.
        if (!links.Remove(peripheral.Address, out var link)) return;
        Equipment.Disconnected(EquipmentId(peripheral), dropped, Now);
        link.Release();
        ConnectedIds.Remove(peripheral.Address);
        SystemConnected.Remove(peripheral.Address);
        // The steering signal would otherwise stay latched for a connection that is gone.
        RideSteer = 0;
        ridePressed.Remove(peripheral.Address);
        rideControllers.Remove(peripheral.Address);
        if (ReferenceEquals(controlLink, link))
        {
            // The supervisor is told about the loss before ErgEngaged is cleared below, so it sees
            // whether ERG was on when the trainer went.
            linkWatch.TrainerLost(dropped, Snapshot.WorkoutActive, ErgEngaged, Plan is not null);
            // The plan driver's release action is not applied: the control point is going away, so
            // no stop is written.
            planErg.Release(dropped ? "Trainer dropped — ERG resumes when it reconnects"
                : "Trainer disconnected");
            simGrade = null;
            controlPoint = null;
            controlLink = null;
            ErgAvailable = false;
            ErgEngaged = false;
            ErgStatus = "Connect a trainer to enable ERG";
        }
        // All live readings are reset whichever peripheral dropped, including values another
        // device still supplies.
        ResetTelemetry();
        // When the supervisor chooses to reconnect, the workout is not ended and the message is
        // not shown. The reconnect status takes its place.
        if (linkWatch.LinkLost(EquipmentId(peripheral), dropped, Snapshot.WorkoutActive, Now))
        {
            Reconnect(peripheral);
            NotifyChanged();
            return;
        }
        if (linkWatch.WorkoutShouldEnd((uint)links.Count)) StopWorkout();
        Status = message;
        NotifyChanged();
    }

    /// <summary>Reopens a wanted device's link.</summary>
    private void Reconnect(Peripheral peripheral)
    {
        SessionLog.Shared.Info("ble", $"Reconnecting to {peripheral.DisplayName}");
        Connect(peripheral);
        Status = $"Reconnecting to {peripheral.DisplayName}…";
    }

    /// <summary>
    /// Ends the wait once <see cref="MisavoMethods.LinkGiveUpSeconds"/> has passed with no
    /// rejoin; a workout ends with its last machine.
    /// </summary>
    private void GiveUpOnExpiredLinks()
    {
        foreach (var id in linkWatch.Expired(Now))
        {
            var peripheral = Peripherals.FirstOrDefault(p => EquipmentId(p) == id);
            if (peripheral is null) continue;
            SessionLog.Shared.Warn("ble", $"{peripheral.DisplayName} didn't come back in {MisavoMethods.LinkGiveUpSeconds() / 60.0:0} minutes");
            if (links.ContainsKey(peripheral.Address))
                ClearPeripheralConnection(peripheral, $"Lost {peripheral.DisplayName}");
            else if (Snapshot.WorkoutActive && linkWatch.WorkoutShouldEnd((uint)links.Count))
                StopWorkout();
        }
    }

    /// <summary>
    /// Closes one peripheral's link. The one clearing the ERG status is told to stop the trainer
    /// first, while its control point can still be written.
    /// </summary>
    public async void Disconnect(Peripheral peripheral)
    {
        linkWatch.Cancel(EquipmentId(peripheral));
        // Forgetting the device here means it is not reconnected automatically next launch.
        if (remembered.Remove(peripheral.Address)) SaveRemembered();
        if (!links.TryGetValue(peripheral.Address, out var link)) return;
        // The stop is written and given 300 ms while the link is still open. Clearing first would
        // leave no control point to write to.
        if (ReferenceEquals(controlLink, link) && controlPoint is not null)
        {
            Send(MisavoMethods.EncodeStop());
            await Task.Delay(300);   // lets the stop reach the trainer before the drop
        }
        ClearPeripheralConnection(peripheral, $"Disconnected {peripheral.DisplayName}");
    }

    private void HandleControlResponse(byte[] bytes, Peripheral from)
    {
        // The displayed ERG status always follows the trainer's latest reply to the control point.
        var result = MisavoMethods.DecodeControlResponse(bytes);
        Equipment.ControlResponse(EquipmentId(from), result is ControlResult.Success, Now);
        ErgStatus = result switch
        {
            ControlResult.Success => "Trainer accepted command",
            ControlResult.NotSupported => "Command not supported",
            ControlResult.InvalidParameter => "Invalid parameter",
            ControlResult.OperationFailed => "Operation failed",
            ControlResult.ControlNotPermitted => "Control not permitted — request control first",
            ControlResult.Unexpected u => $"Unexpected trainer response ({u.Code})",
            _ => ErgStatus,
        };
        // Only an unrecognised reply has its raw bytes logged.
        if (ErgStatus.StartsWith("Unexpected")) SessionLog.Shared.Warn("erg", "Control point indication [" + Hex(bytes) + "]");
    }

    private void ConsumeRideControls(byte[] bytes, Peripheral from)
    {
        if (MisavoMethods.DecodeZwiftRide(bytes) is not { } controls) return;
        Equipment.Reading(EquipmentId(from), EquipmentRole.Controls, Now);
        // A controller seen for the first time counts as having had no buttons pressed, so buttons
        // held at connect register as presses.
        var previous = ridePressed.GetValueOrDefault(from.Address);
        if (controls.Pressed != previous)
        {
            if (MisavoMethods.ZwiftRideAutopilotPressed(previous, controls.Pressed)) RideAutopilotPresses++;
            // Shifting is worked out from the change in pressed buttons, and the decoder is told
            // whether two or more controllers are linked.
            var shift = MisavoMethods.ZwiftRideShift(previous, controls.Pressed, rideControllers.Count >= 2);
            if (shift != 0) ShiftGear(shift);
            ridePressed[from.Address] = controls.Pressed;
            SessionLog.Shared.Info("ble", $"Zwift Ride buttons 0x{controls.Pressed:X5} [{Hex(bytes)}]");
        }
        // Steering updates on every packet, even when the buttons are unchanged.
        RideSteer = MisavoMethods.ZwiftRideSteer(controls);
    }

    private static string Hex(byte[] bytes) => string.Join(" ", bytes.Select(b => b.ToString("X2")));

    // -------- recording and plans

    private double? recordingLastSample;

    private readonly PowerSmoother powerSmoother = new();
    private const double TelemetryTimeout = 3.0;

    private readonly DistanceTracker distance = new();

    private void TrackDistance(double? machineMeters)
    {
        var reading = distance.Track(Now, Snapshot.SpeedMps, machineMeters);
        Snapshot.DistanceMeters = reading.Meters;
        Snapshot.DistanceFromMachine = reading.FromMachine;
        Snapshot.HasDistance = true;
    }

    private readonly LandscapeTravel landscapeTravel = new();

    private void UpdateLandscapeTravel(double now)
    {
        var s = Snapshot;
        var running = s.WorkoutMode == WorkoutMode.Running;
        var biking = s.WorkoutMode == WorkoutMode.Biking;
        s.WorkoutLandscapeMeters = landscapeTravel.Update(new TravelInput(
            now,
            DistanceMeters: running ? s.DistanceMeters : null,
            SpeedMps: running && s.HasPace ? s.SpeedMps : null,
            PowerWatts: biking && s.EngineRunning ? s.PowerWatts : null)).Meters;
    }

    public void StartWorkout(WorkoutMode mode)
    {
        // Any ERG from an earlier workout is released before the new one starts. Gearing is kept
        // only for rides.
        ReleaseErg("ERG off");
        if (mode != WorkoutMode.Biking) EndGearing();   // a treadmill paces itself
        Snapshot.WorkoutMode = mode;
        Snapshot.WorkoutActive = true;
        KeepAwake.WorkoutRunning = true;
        Snapshot.WorkoutElapsed = 0;
        Snapshot.WorkoutEngineElapsed = 0;
        Snapshot.EngineRunning = false;
        distance.StartWorkout();
        Snapshot.DistanceMeters = 0;
        landscapeTravel.Reset();
        Snapshot.WorkoutLandscapeMeters = 0;
        Plan = null;
        workoutFollowedPlan = false;
        ClearPlanReadout();

        var startedAt = DateTimeOffset.Now;
        workoutStartDate = startedAt;
        Snapshot.WorkoutStartedAt = startedAt;
        workoutLastTick = Now;

        // A collision on random bytes is not a failure worth handling.
        var id = Guid.NewGuid().ToString().ToLowerInvariant();
        recording = new WorkoutRecording(
            mode, startedAt.ToUnixTimeMilliseconds() / 1000.0,
            (int)startedAt.Offset.TotalSeconds, id);
        recordingLastSample = null;
        Equipment.StartWorkout(id, mode, Now);

        Usage.WorkoutStarted();
        SessionLog.Shared.Info("workout", $"Started {Label(mode)} ({id})");
        PendingPush = null;
        PushStatus = "";

        // Stopping before starting restarts the half-second interval from now.
        workoutTimer.Stop();
        workoutTimer.Start();
        NotifyChanged();
    }

    /// <summary>
    /// Starts a structured workout. Only the right sport, and not while another one is running:
    /// a plan answers one sport, so there is no choosing which when a run is already recording.
    /// </summary>
    public void StartWorkout(WorkoutPlan plan)
    {
        if (Snapshot.WorkoutActive)
        {
            // A plan dropped onto a running workout of another sport is ignored. A matching sport
            // replaces the current plan and keeps the recording.
            if (!Fits(plan)) return;
            EndPlan();
        }
        else
        {
            StartWorkout(plan.Sport() == PlanSport.Bike ? WorkoutMode.Biking : WorkoutMode.Running);
        }

        Plan = plan;
        // The plan starts from the current working time and distance, so steps count from this
        // moment rather than from the start of the workout.
        plan.Begin(Snapshot.WorkoutEngineElapsed, Snapshot.DistanceMeters);
        workoutFollowedPlan = true;
        if (plan.FtpTest() is { } test) recording?.SetFtpTest(test);
        rampWatch = plan.FtpTest() == FtpTest.Ramp ? new RampTestWatch() : null;
        chimedStep = null;
        Snapshot.PlanSteps = plan.Steps();
        ergManualOverride = null;
        planErg.ResetOffset();
        ErgOffsetWatts = 0;
        SessionLog.Shared.Info("workout", $"Following plan \"{plan.Name()}\"");

        if (plan.UsesErg()) RequestErgControl();
        NotifyChanged();
    }

    /// <summary>Whether <paramref name="plan"/> can start now: no workout running, or one matching its sport.</summary>
    public bool Fits(WorkoutPlan plan) =>
        !Snapshot.WorkoutActive
        || Snapshot.WorkoutMode == (plan.Sport() == PlanSport.Bike ? WorkoutMode.Biking : WorkoutMode.Running);

    /// <summary>Detaches the plan and releases ERG, leaving the free ride running.</summary>
    public void EndPlan()
    {
        if (Plan is not { } plan) return;
        ReleaseErg("Free ride — ERG released");
        SessionLog.Shared.Info("workout", $"Left plan \"{plan.Name()}\"");
        Plan = null;
        rampWatch = null;
        chimedStep = null;
        ergManualOverride = null;
        planErg.ResetOffset();
        ErgOffsetWatts = 0;
        ClearPlanReadout();
        NotifyChanged();
    }

    /// <summary>Ends the timer and leaves the summary in <see cref="PendingPush"/>.</summary>
    public void StopWorkout()
    {
        var s = Snapshot;
        // These values are captured before the reset below clears the workout state.
        var followedPlan = workoutFollowedPlan;
        var chimes = followedPlan && StepSound;
        var stoppedMode = s.WorkoutMode;
        var stoppedElapsed = s.WorkoutElapsed;

        s.WorkoutActive = false;
        KeepAwake.WorkoutRunning = false;
        s.EngineRunning = false;
        ReleaseErg("Workout stopped — ERG released");
        simGrade = null;
        Plan = null;
        rampWatch = null;
        FtpPrompt = null;
        ergManualOverride = null;
        planErg.ResetOffset();
        ErgOffsetWatts = 0;
        linkWatch.WorkoutStopped();
        ClearPlanReadout();

        distance.EndWorkout();
        Equipment.EndWorkout(Now);
        if (workoutStartDate is not null)
            SessionLog.Shared.Info("workout", $"Stopped: {MisavoMethods.FormatClock((long)s.WorkoutElapsed)} elapsed, {MisavoMethods.FormatClock((long)s.WorkoutEngineElapsed)} working");
        workoutStartDate = null;
        s.WorkoutStartedAt = null;
        workoutLastTick = null;
        workoutTimer.Stop();

        // Only a recording with samples and a positive elapsed time becomes the pending push.
        // Otherwise nothing is queued, and any earlier pending push has already been cleared at
        // start.
        if (recording is { } rec && !rec.IsEmpty() && rec.Payload().ElapsedTime > 0)
        {
            if (rec.FtpEstimate() is { } ftp)
            {
                SessionLog.Shared.Info("workout", $"FTP test: {ftp.FtpWatts} W from {Math.Round(ftp.BestWatts)} W over {ftp.WindowSeconds} s");
                s.FtpResult = ftp;
            }
            PendingPush = rec;
            PushStatus = "Ready to push";
            if (stoppedMode is { } mode) Usage.WorkoutEnded(mode, followedPlan, chimes, stoppedElapsed);
        }
        recording = null;
        recordingLastSample = null;
        NotifyChanged();
    }

    private static string Label(WorkoutMode mode) => mode switch
    {
        WorkoutMode.Running => "run",
        WorkoutMode.Biking => "ride",
        _ => "mock swim",
    };

    private void TickWorkout()
    {
        var s = Snapshot;
        if (!s.WorkoutActive || workoutStartDate is not { } startDate) return;
        var now = Now;
        // Elapsed time runs on the wall clock. Working time runs on the monotonic Stopwatch and
        // only grows while the machine is working.
        s.WorkoutElapsed = (DateTimeOffset.Now - startDate).TotalSeconds;
        GiveUpOnExpiredLinks();

        var engineNow = EngineIsRunning(now);
        s.EngineRunning = engineNow;
        // workoutLastTick moves forward on every tick, so time spent stopped is never added later
        // as one jump.
        if (engineNow && workoutLastTick is { } lastTick)
            s.WorkoutEngineElapsed += now - lastTick;
        workoutLastTick = now;
        UpdateLandscapeTravel(now);
        UpdatePlan(now);
        UpdateGearing(now);

        // One sample a second.
        if (recordingLastSample is not { } lastSample || now - lastSample >= 1.0)
        {
            recording?.Append(new SampleInput(
                s.WorkoutElapsed, s.WorkoutEngineElapsed, s.DistanceMeters,
                s.HasPace ? s.SpeedMps : null, s.HasPower ? s.PowerWatts : null,
                s.HasHeartRate ? s.HeartRateBpm : null, s.HasCadence ? s.CadenceRpm : null,
                s.HasIncline ? s.InclinePercent : null, s.EngineRunning));
            recordingLastSample = now;
        }
        NotifyChanged();
    }

    private void UpdatePlan(double now)
    {
        if (Plan is not { } plan) return;

        var cursor = plan.Cursor(Snapshot.WorkoutEngineElapsed, Snapshot.DistanceMeters);
        Snapshot.PlanActive = true;
        Snapshot.PlanName = plan.Name();
        Snapshot.PlanStepName = cursor.Step.Name ?? "";
        Snapshot.PlanStepIndex = (int)cursor.StepIndex;
        Snapshot.PlanStepCount = (int)cursor.StepCount;
        Snapshot.PlanTarget = cursor.Target;
        Snapshot.PlanNextTarget = cursor.NextTarget;
        Snapshot.PlanRemaining = cursor.RemainingInStep;
        Snapshot.PlanRemainingMeters = cursor.RemainingMeters;
        Snapshot.PlanStepFraction = cursor.FractionThroughStep;
        Snapshot.PlanFinished = cursor.Finished;
        Snapshot.PlanHideClock = plan.HideClock();
        Snapshot.PlanRemainingOverall = cursor.RemainingInPlan;
        Snapshot.PlanOverallFraction = cursor.FractionThroughPlan;

        // A finished plan reports StepCount as its step, so finishing chimes once. The first tick
        // after the plan starts never chimes, because chimedStep is null.
        var stepIndex = (int)(cursor.Finished ? cursor.StepCount : cursor.StepIndex);
        if (chimedStep is { } prev && stepIndex != prev && StepSound)
            System.Media.SystemSounds.Asterisk.Play();
        chimedStep = stepIndex;

        if (rampWatch is not null)
        {
            // The ramp watch reports true when the test ends. The prompt appears only if the
            // recording yields an estimate.
            if (rampWatch.Update(now, cursor, Snapshot.HasPower ? Snapshot.PowerWatts : null))
            {
                if (recording?.FtpEstimate() is { } estimate)
                {
                    SessionLog.Shared.Info("workout", $"Ramp test over: {estimate.FtpWatts} W FTP");
                    Snapshot.FtpResult = estimate;
                    FtpPrompt = estimate;
                }
            }
        }

        Apply(planErg.Action(cursor, plan.Sport(), Snapshot.EngineRunning, ergManualOverride, now));
    }

    public void DismissFtpPrompt()
    {
        FtpPrompt = null;
        NotifyChanged();
    }
}
