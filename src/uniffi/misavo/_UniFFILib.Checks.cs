/*
 * Checks, once per process, that the loaded native misavo library matches these C# bindings before
 * any of its exports are used. On the first use of _UniFFILib the static constructor compares the
 * library's contract version with 30. It then compares the checksum each exported function, object
 * method and constructor reports with a fixed expected value, and only after both checks pass does
 * it register the log sink callback interface. Any mismatch throws, so the class cannot be
 * initialised, and the checks stop at the first failure.
 */
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Diagnostics.CodeAnalysis;

namespace uniffi.misavo;

static partial class _UniFFILib {
    /// <summary>
    /// The runtime runs this once, before the first access to any static member of the class. An
    /// exception escaping here is wrapped in TypeInitializationException, and every later access to
    /// the class rethrows it, so a mismatched library fails on its first use rather than partway
    /// through a later call.
    /// </summary>
    static _UniFFILib() {
        // The version check comes first: if the library uses a different contract, even the
        // checksum exports called next may not match their declarations.
        uniffiCheckContractApiVersion();
        // The checksums run after the version check and before registration, so the callback
        // interface is handed only to a library whose whole checked surface matched.
        uniffiCheckApiChecksums();
        // Because this comes last, a throw from either check leaves the callback interface
        // unregistered by this constructor.
        UniffiCallbackInterfaceLogSink.Register();
    }

    /// <summary>
    /// Throws UniffiContractVersionException unless the library reports exactly the contract
    /// version these bindings expect.
    /// </summary>
    static void uniffiCheckContractApiVersion() {
        // This is the first call this constructor makes into the native library, so a library that
        // cannot be loaded or lacks this export fails here.
        var scaffoldingContractVersion = ffi_misavo_uniffi_contract_version();
        // The test is strict equality in both directions: a library returning 31 is rejected just
        // like one returning 29, and the message would end with library returned `31`.
        if (30 != scaffoldingContractVersion) {
            throw new UniffiContractVersionException($"uniffi.misavo: uniffi bindings expected version `30`, library returned `{scaffoldingContractVersion}`");
        }
    }

    /// <summary>
    /// Compares each export's reported checksum with a hard-coded value, one block per export,
    /// ordered as free functions, object methods, then constructors. The first mismatch throws
    /// UniffiContractChecksumException naming that export, and no later block runs, so one failure
    /// can hide others. A new export is not checked unless its own block is added here.
    /// </summary>
    static void uniffiCheckApiChecksums() {
        
        { 
            // Each block has its own braces so the local checksum can be declared again in the
            // next block; this first one covers decode_control_response.
            var checksum = uniffi_misavo_checksum_func_decode_control_response();
            // If the library returned 31021 here, the message would end with library returned
            // `31021` and name this export, so the log shows which entry point differs.
            if (checksum != 31022) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_func_decode_control_response` checksum `31022`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers the cycling cadence decoder export; a throw here means the library and
            // bindings disagree about this entry point.
            var checksum = uniffi_misavo_checksum_func_decode_cycling_cadence();
            if (checksum != 6599) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_func_decode_cycling_cadence` checksum `6599`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers decode_cycling_power; like every block, it is reached only if all earlier
            // blocks passed.
            var checksum = uniffi_misavo_checksum_func_decode_cycling_power();
            if (checksum != 10520) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_func_decode_cycling_power` checksum `10520`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers decode_heart_rate, compared against its own fixed expected value.
            var checksum = uniffi_misavo_checksum_func_decode_heart_rate();
            if (checksum != 31134) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_func_decode_heart_rate` checksum `31134`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers decode_indoor_bike_data; the message repeats the full export name so the
            // mismatch is easy to find in logs.
            var checksum = uniffi_misavo_checksum_func_decode_indoor_bike_data();
            if (checksum != 28317) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_func_decode_indoor_bike_data` checksum `28317`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers decode_running_speed_cadence.
            var checksum = uniffi_misavo_checksum_func_decode_running_speed_cadence();
            if (checksum != 59563) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_func_decode_running_speed_cadence` checksum `59563`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers decode_treadmill_data, the last of the decode exports checked before the
            // encode group.
            var checksum = uniffi_misavo_checksum_func_decode_treadmill_data();
            if (checksum != 40345) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_func_decode_treadmill_data` checksum `40345`, library returned `{checksum}`");
            }
        }
        
        { 
            // The encode exports start here with encode_request_control.
            var checksum = uniffi_misavo_checksum_func_encode_request_control();
            if (checksum != 63620) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_func_encode_request_control` checksum `63620`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers encode_set_simulation; it is checked independently of the other encode
            // exports.
            var checksum = uniffi_misavo_checksum_func_encode_set_simulation();
            if (checksum != 61423) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_func_encode_set_simulation` checksum `61423`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers encode_set_target_power.
            var checksum = uniffi_misavo_checksum_func_encode_set_target_power();
            if (checksum != 56708) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_func_encode_set_target_power` checksum `56708`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers encode_stop, the last of the encode group.
            var checksum = uniffi_misavo_checksum_func_encode_stop();
            if (checksum != 56117) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_func_encode_stop` checksum `56117`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers device_accepted, one of the free functions that are not decoders or encoders.
            var checksum = uniffi_misavo_checksum_func_device_accepted();
            if (checksum != 41079) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_func_device_accepted` checksum `41079`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers equipment_public_name.
            var checksum = uniffi_misavo_checksum_func_equipment_public_name();
            if (checksum != 55502) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_func_equipment_public_name` checksum `55502`, library returned `{checksum}`");
            }
        }
        
        { 
            // The virtual_gear exports begin here with virtual_gear_count, and each one has its
            // own separate block.
            var checksum = uniffi_misavo_checksum_func_virtual_gear_count();
            if (checksum != 56271) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_func_virtual_gear_count` checksum `56271`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers virtual_gear_default.
            var checksum = uniffi_misavo_checksum_func_virtual_gear_default();
            if (checksum != 33288) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_func_virtual_gear_default` checksum `33288`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers virtual_gear_grade.
            var checksum = uniffi_misavo_checksum_func_virtual_gear_grade();
            if (checksum != 16727) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_func_virtual_gear_grade` checksum `16727`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers virtual_gear_ratio.
            var checksum = uniffi_misavo_checksum_func_virtual_gear_ratio();
            if (checksum != 27907) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_func_virtual_gear_ratio` checksum `27907`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers virtual_speed_mps.
            var checksum = uniffi_misavo_checksum_func_virtual_speed_mps();
            if (checksum != 8659) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_func_virtual_speed_mps` checksum `8659`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers link_give_up_seconds.
            var checksum = uniffi_misavo_checksum_func_link_give_up_seconds();
            if (checksum != 38086) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_func_link_give_up_seconds` checksum `38086`, library returned `{checksum}`");
            }
        }
        
        { 
            // The set_log_sink function is checked before the constructor reaches the log sink
            // registration, so registration never runs against a mismatched version of it.
            var checksum = uniffi_misavo_checksum_func_set_log_sink();
            if (checksum != 13166) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_func_set_log_sink` checksum `13166`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers builtin_plans.
            var checksum = uniffi_misavo_checksum_func_builtin_plans();
            if (checksum != 28103) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_func_builtin_plans` checksum `28103`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers format_clock.
            var checksum = uniffi_misavo_checksum_func_format_clock();
            if (checksum != 9248) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_func_format_clock` checksum `9248`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers workout_payload_json.
            var checksum = uniffi_misavo_checksum_func_workout_payload_json();
            if (checksum != 23700) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_func_workout_payload_json` checksum `23700`, library returned `{checksum}`");
            }
        }
        
        { 
            // The zwift_ride exports start here with decode_zwift_ride.
            var checksum = uniffi_misavo_checksum_func_decode_zwift_ride();
            if (checksum != 62634) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_func_decode_zwift_ride` checksum `62634`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers zwift_ride_autopilot_pressed.
            var checksum = uniffi_misavo_checksum_func_zwift_ride_autopilot_pressed();
            if (checksum != 6228) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_func_zwift_ride_autopilot_pressed` checksum `6228`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers zwift_ride_handshake.
            var checksum = uniffi_misavo_checksum_func_zwift_ride_handshake();
            if (checksum != 40721) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_func_zwift_ride_handshake` checksum `40721`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers zwift_ride_shift.
            var checksum = uniffi_misavo_checksum_func_zwift_ride_shift();
            if (checksum != 37341) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_func_zwift_ride_shift` checksum `37341`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers zwift_ride_steer, the last free function checked; object methods follow.
            var checksum = uniffi_misavo_checksum_func_zwift_ride_steer();
            if (checksum != 19033) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_func_zwift_ride_steer` checksum `19033`, library returned `{checksum}`");
            }
        }
        
        { 
            // Object method checks begin here, grouped by object; each method export carries its
            // own checksum, separate from its object's constructor. This block covers the
            // distancetracker end_workout method.
            var checksum = uniffi_misavo_checksum_method_distancetracker_end_workout();
            if (checksum != 44005) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_distancetracker_end_workout` checksum `44005`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers distancetracker link_lost.
            var checksum = uniffi_misavo_checksum_method_distancetracker_link_lost();
            if (checksum != 60854) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_distancetracker_link_lost` checksum `60854`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers distancetracker start_workout.
            var checksum = uniffi_misavo_checksum_method_distancetracker_start_workout();
            if (checksum != 34824) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_distancetracker_start_workout` checksum `34824`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers distancetracker track, the last of the distancetracker methods.
            var checksum = uniffi_misavo_checksum_method_distancetracker_track();
            if (checksum != 11340) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_distancetracker_track` checksum `11340`, library returned `{checksum}`");
            }
        }
        
        { 
            // The equipmentlog methods start here with connect_failed.
            var checksum = uniffi_misavo_checksum_method_equipmentlog_connect_failed();
            if (checksum != 61379) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_equipmentlog_connect_failed` checksum `61379`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers equipmentlog connected.
            var checksum = uniffi_misavo_checksum_method_equipmentlog_connected();
            if (checksum != 61658) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_equipmentlog_connected` checksum `61658`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers equipmentlog connecting.
            var checksum = uniffi_misavo_checksum_method_equipmentlog_connecting();
            if (checksum != 56501) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_equipmentlog_connecting` checksum `56501`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers equipmentlog control_response.
            var checksum = uniffi_misavo_checksum_method_equipmentlog_control_response();
            if (checksum != 11029) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_equipmentlog_control_response` checksum `11029`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers equipmentlog control_sent.
            var checksum = uniffi_misavo_checksum_method_equipmentlog_control_sent();
            if (checksum != 64599) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_equipmentlog_control_sent` checksum `64599`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers equipmentlog device.
            var checksum = uniffi_misavo_checksum_method_equipmentlog_device();
            if (checksum != 35129) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_equipmentlog_device` checksum `35129`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers equipmentlog device_info, which is checked separately from the device method
            // above.
            var checksum = uniffi_misavo_checksum_method_equipmentlog_device_info();
            if (checksum != 59853) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_equipmentlog_device_info` checksum `59853`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers equipmentlog disconnected.
            var checksum = uniffi_misavo_checksum_method_equipmentlog_disconnected();
            if (checksum != 44126) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_equipmentlog_disconnected` checksum `44126`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers equipmentlog end_workout, distinct from the distancetracker method of the
            // same name.
            var checksum = uniffi_misavo_checksum_method_equipmentlog_end_workout();
            if (checksum != 5337) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_equipmentlog_end_workout` checksum `5337`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers equipmentlog reading.
            var checksum = uniffi_misavo_checksum_method_equipmentlog_reading();
            if (checksum != 33469) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_equipmentlog_reading` checksum `33469`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers equipmentlog report_json.
            var checksum = uniffi_misavo_checksum_method_equipmentlog_report_json();
            if (checksum != 62763) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_equipmentlog_report_json` checksum `62763`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers equipmentlog services.
            var checksum = uniffi_misavo_checksum_method_equipmentlog_services();
            if (checksum != 9803) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_equipmentlog_services` checksum `9803`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers equipmentlog start_workout.
            var checksum = uniffi_misavo_checksum_method_equipmentlog_start_workout();
            if (checksum != 39430) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_equipmentlog_start_workout` checksum `39430`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers equipmentlog workout_devices, the last equipmentlog method.
            var checksum = uniffi_misavo_checksum_method_equipmentlog_workout_devices();
            if (checksum != 20345) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_equipmentlog_workout_devices` checksum `20345`, library returned `{checksum}`");
            }
        }
        
        { 
            // The landscapetravel methods begin with reset.
            var checksum = uniffi_misavo_checksum_method_landscapetravel_reset();
            if (checksum != 61878) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_landscapetravel_reset` checksum `61878`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers landscapetravel update.
            var checksum = uniffi_misavo_checksum_method_landscapetravel_update();
            if (checksum != 39374) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_landscapetravel_update` checksum `39374`, library returned `{checksum}`");
            }
        }
        
        { 
            // The linksupervisor methods start here with cancel.
            var checksum = uniffi_misavo_checksum_method_linksupervisor_cancel();
            if (checksum != 47045) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_linksupervisor_cancel` checksum `47045`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers linksupervisor connect_failed.
            var checksum = uniffi_misavo_checksum_method_linksupervisor_connect_failed();
            if (checksum != 11367) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_linksupervisor_connect_failed` checksum `11367`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers linksupervisor expired.
            var checksum = uniffi_misavo_checksum_method_linksupervisor_expired();
            if (checksum != 16061) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_linksupervisor_expired` checksum `16061`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers linksupervisor is_waiting.
            var checksum = uniffi_misavo_checksum_method_linksupervisor_is_waiting();
            if (checksum != 63471) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_linksupervisor_is_waiting` checksum `63471`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers linksupervisor link_lost.
            var checksum = uniffi_misavo_checksum_method_linksupervisor_link_lost();
            if (checksum != 19304) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_linksupervisor_link_lost` checksum `19304`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers linksupervisor link_up.
            var checksum = uniffi_misavo_checksum_method_linksupervisor_link_up();
            if (checksum != 63424) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_linksupervisor_link_up` checksum `63424`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers linksupervisor take_resume_manual_erg.
            var checksum = uniffi_misavo_checksum_method_linksupervisor_take_resume_manual_erg();
            if (checksum != 43255) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_linksupervisor_take_resume_manual_erg` checksum `43255`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers linksupervisor trainer_lost.
            var checksum = uniffi_misavo_checksum_method_linksupervisor_trainer_lost();
            if (checksum != 15664) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_linksupervisor_trainer_lost` checksum `15664`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers linksupervisor workout_should_end.
            var checksum = uniffi_misavo_checksum_method_linksupervisor_workout_should_end();
            if (checksum != 34499) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_linksupervisor_workout_should_end` checksum `34499`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers linksupervisor workout_stopped, the last linksupervisor method.
            var checksum = uniffi_misavo_checksum_method_linksupervisor_workout_stopped();
            if (checksum != 62033) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_linksupervisor_workout_stopped` checksum `62033`, library returned `{checksum}`");
            }
        }
        
        { 
            // The logsink log method is the callback the constructor registers, and its checksum
            // is verified here before UniffiCallbackInterfaceLogSink.Register runs.
            var checksum = uniffi_misavo_checksum_method_logsink_log();
            if (checksum != 33217) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_logsink_log` checksum `33217`, library returned `{checksum}`");
            }
        }
        
        { 
            // The planergdriver methods start here with action.
            var checksum = uniffi_misavo_checksum_method_planergdriver_action();
            if (checksum != 13719) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_planergdriver_action` checksum `13719`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers planergdriver adjust_offset.
            var checksum = uniffi_misavo_checksum_method_planergdriver_adjust_offset();
            if (checksum != 4179) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_planergdriver_adjust_offset` checksum `4179`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers planergdriver is_holding.
            var checksum = uniffi_misavo_checksum_method_planergdriver_is_holding();
            if (checksum != 61949) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_planergdriver_is_holding` checksum `61949`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers planergdriver offset.
            var checksum = uniffi_misavo_checksum_method_planergdriver_offset();
            if (checksum != 36694) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_planergdriver_offset` checksum `36694`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers planergdriver release.
            var checksum = uniffi_misavo_checksum_method_planergdriver_release();
            if (checksum != 23832) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_planergdriver_release` checksum `23832`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers planergdriver reset_offset.
            var checksum = uniffi_misavo_checksum_method_planergdriver_reset_offset();
            if (checksum != 57017) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_planergdriver_reset_offset` checksum `57017`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers ramptestwatch update, the only ramptestwatch method checked here.
            var checksum = uniffi_misavo_checksum_method_ramptestwatch_update();
            if (checksum != 57067) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_ramptestwatch_update` checksum `57067`, library returned `{checksum}`");
            }
        }
        
        { 
            // The workoutplan methods start here with begin.
            var checksum = uniffi_misavo_checksum_method_workoutplan_begin();
            if (checksum != 19538) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_workoutplan_begin` checksum `19538`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers workoutplan cursor.
            var checksum = uniffi_misavo_checksum_method_workoutplan_cursor();
            if (checksum != 11439) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_workoutplan_cursor` checksum `11439`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers workoutplan ftp_test.
            var checksum = uniffi_misavo_checksum_method_workoutplan_ftp_test();
            if (checksum != 1295) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_workoutplan_ftp_test` checksum `1295`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers workoutplan hide_clock.
            var checksum = uniffi_misavo_checksum_method_workoutplan_hide_clock();
            if (checksum != 57433) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_workoutplan_hide_clock` checksum `57433`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers workoutplan name.
            var checksum = uniffi_misavo_checksum_method_workoutplan_name();
            if (checksum != 57256) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_workoutplan_name` checksum `57256`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers workoutplan sport.
            var checksum = uniffi_misavo_checksum_method_workoutplan_sport();
            if (checksum != 14634) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_workoutplan_sport` checksum `14634`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers workoutplan steps.
            var checksum = uniffi_misavo_checksum_method_workoutplan_steps();
            if (checksum != 35689) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_workoutplan_steps` checksum `35689`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers workoutplan total_duration.
            var checksum = uniffi_misavo_checksum_method_workoutplan_total_duration();
            if (checksum != 42924) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_workoutplan_total_duration` checksum `42924`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers workoutplan uses_erg.
            var checksum = uniffi_misavo_checksum_method_workoutplan_uses_erg();
            if (checksum != 9202) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_workoutplan_uses_erg` checksum `9202`, library returned `{checksum}`");
            }
        }
        
        { 
            // The workoutrecording methods begin with append.
            var checksum = uniffi_misavo_checksum_method_workoutrecording_append();
            if (checksum != 17735) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_workoutrecording_append` checksum `17735`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers workoutrecording ftp_estimate.
            var checksum = uniffi_misavo_checksum_method_workoutrecording_ftp_estimate();
            if (checksum != 32515) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_workoutrecording_ftp_estimate` checksum `32515`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers workoutrecording is_empty.
            var checksum = uniffi_misavo_checksum_method_workoutrecording_is_empty();
            if (checksum != 23567) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_workoutrecording_is_empty` checksum `23567`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers workoutrecording mode.
            var checksum = uniffi_misavo_checksum_method_workoutrecording_mode();
            if (checksum != 51072) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_workoutrecording_mode` checksum `51072`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers workoutrecording payload, which is checked separately from the
            // workout_payload_json free function.
            var checksum = uniffi_misavo_checksum_method_workoutrecording_payload();
            if (checksum != 47101) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_workoutrecording_payload` checksum `47101`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers workoutrecording set_ftp_test.
            var checksum = uniffi_misavo_checksum_method_workoutrecording_set_ftp_test();
            if (checksum != 33246) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_workoutrecording_set_ftp_test` checksum `33246`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers workoutrecording set_note.
            var checksum = uniffi_misavo_checksum_method_workoutrecording_set_note();
            if (checksum != 13577) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_workoutrecording_set_note` checksum `13577`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers workoutrecording tcx, the last workoutrecording method.
            var checksum = uniffi_misavo_checksum_method_workoutrecording_tcx();
            if (checksum != 42656) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_workoutrecording_tcx` checksum `42656`, library returned `{checksum}`");
            }
        }
        
        { 
            // The powersmoother methods start here with add.
            var checksum = uniffi_misavo_checksum_method_powersmoother_add();
            if (checksum != 45444) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_powersmoother_add` checksum `45444`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers powersmoother reset.
            var checksum = uniffi_misavo_checksum_method_powersmoother_reset();
            if (checksum != 34199) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_powersmoother_reset` checksum `34199`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers powersmoother watts.
            var checksum = uniffi_misavo_checksum_method_powersmoother_watts();
            if (checksum != 28108) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_powersmoother_watts` checksum `28108`, library returned `{checksum}`");
            }
        }
        
        { 
            // The territorygame methods start here with load.
            var checksum = uniffi_misavo_checksum_method_territorygame_load();
            if (checksum != 38047) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_territorygame_load` checksum `38047`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers territorygame snapshot.
            var checksum = uniffi_misavo_checksum_method_territorygame_snapshot();
            if (checksum != 28438) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_territorygame_snapshot` checksum `28438`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers territorygame step.
            var checksum = uniffi_misavo_checksum_method_territorygame_step();
            if (checksum != 16723) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_territorygame_step` checksum `16723`, library returned `{checksum}`");
            }
        }
        
        { 
            // The usagelog methods begin here with clear; this is the largest method group after
            // equipmentlog.
            var checksum = uniffi_misavo_checksum_method_usagelog_clear();
            if (checksum != 31711) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_usagelog_clear` checksum `31711`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers usagelog erg_written.
            var checksum = uniffi_misavo_checksum_method_usagelog_erg_written();
            if (checksum != 62690) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_usagelog_erg_written` checksum `62690`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers usagelog gearing_written.
            var checksum = uniffi_misavo_checksum_method_usagelog_gearing_written();
            if (checksum != 47657) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_usagelog_gearing_written` checksum `47657`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers usagelog landscape_minute.
            var checksum = uniffi_misavo_checksum_method_usagelog_landscape_minute();
            if (checksum != 12401) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_usagelog_landscape_minute` checksum `12401`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers usagelog launched.
            var checksum = uniffi_misavo_checksum_method_usagelog_launched();
            if (checksum != 51328) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_usagelog_launched` checksum `51328`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers usagelog merge_json.
            var checksum = uniffi_misavo_checksum_method_usagelog_merge_json();
            if (checksum != 30571) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_usagelog_merge_json` checksum `30571`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers usagelog onboarding.
            var checksum = uniffi_misavo_checksum_method_usagelog_onboarding();
            if (checksum != 57419) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_usagelog_onboarding` checksum `57419`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers usagelog overlay.
            var checksum = uniffi_misavo_checksum_method_usagelog_overlay();
            if (checksum != 31384) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_usagelog_overlay` checksum `31384`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers usagelog panel_open.
            var checksum = uniffi_misavo_checksum_method_usagelog_panel_open();
            if (checksum != 62107) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_usagelog_panel_open` checksum `62107`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers usagelog pending_json.
            var checksum = uniffi_misavo_checksum_method_usagelog_pending_json();
            if (checksum != 18156) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_usagelog_pending_json` checksum `18156`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers usagelog problem.
            var checksum = uniffi_misavo_checksum_method_usagelog_problem();
            if (checksum != 35215) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_usagelog_problem` checksum `35215`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers usagelog push_result.
            var checksum = uniffi_misavo_checksum_method_usagelog_push_result();
            if (checksum != 12643) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_usagelog_push_result` checksum `12643`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers usagelog updated.
            var checksum = uniffi_misavo_checksum_method_usagelog_updated();
            if (checksum != 6585) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_usagelog_updated` checksum `6585`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers usagelog workout_ended.
            var checksum = uniffi_misavo_checksum_method_usagelog_workout_ended();
            if (checksum != 24194) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_usagelog_workout_ended` checksum `24194`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers usagelog workout_outcome.
            var checksum = uniffi_misavo_checksum_method_usagelog_workout_outcome();
            if (checksum != 38595) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_usagelog_workout_outcome` checksum `38595`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers usagelog workout_started, the last method check before the constructors.
            var checksum = uniffi_misavo_checksum_method_usagelog_workout_started();
            if (checksum != 55662) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_method_usagelog_workout_started` checksum `55662`, library returned `{checksum}`");
            }
        }
        
        { 
            // Constructor checks come last. They are separate exports with their own checksums, so
            // an object's methods can all match while its constructor still fails here. This block
            // covers distancetracker new.
            var checksum = uniffi_misavo_checksum_constructor_distancetracker_new();
            if (checksum != 54211) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_constructor_distancetracker_new` checksum `54211`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers the equipmentlog constructor.
            var checksum = uniffi_misavo_checksum_constructor_equipmentlog_new();
            if (checksum != 13192) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_constructor_equipmentlog_new` checksum `13192`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers the landscapetravel constructor.
            var checksum = uniffi_misavo_checksum_constructor_landscapetravel_new();
            if (checksum != 20921) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_constructor_landscapetravel_new` checksum `20921`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers the linksupervisor constructor.
            var checksum = uniffi_misavo_checksum_constructor_linksupervisor_new();
            if (checksum != 43156) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_constructor_linksupervisor_new` checksum `43156`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers the planergdriver constructor.
            var checksum = uniffi_misavo_checksum_constructor_planergdriver_new();
            if (checksum != 32612) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_constructor_planergdriver_new` checksum `32612`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers the ramptestwatch constructor.
            var checksum = uniffi_misavo_checksum_constructor_ramptestwatch_new();
            if (checksum != 20330) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_constructor_ramptestwatch_new` checksum `20330`, library returned `{checksum}`");
            }
        }
        
        { 
            // workoutplan has two constructors, and each one is checked on its own; this is
            // from_json.
            var checksum = uniffi_misavo_checksum_constructor_workoutplan_from_json();
            if (checksum != 52462) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_constructor_workoutplan_from_json` checksum `52462`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers the second workoutplan constructor, from_zwo.
            var checksum = uniffi_misavo_checksum_constructor_workoutplan_from_zwo();
            if (checksum != 32817) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_constructor_workoutplan_from_zwo` checksum `32817`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers the workoutrecording constructor.
            var checksum = uniffi_misavo_checksum_constructor_workoutrecording_new();
            if (checksum != 24939) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_constructor_workoutrecording_new` checksum `24939`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers the powersmoother constructor.
            var checksum = uniffi_misavo_checksum_constructor_powersmoother_new();
            if (checksum != 48908) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_constructor_powersmoother_new` checksum `48908`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers the territorygame constructor.
            var checksum = uniffi_misavo_checksum_constructor_territorygame_new();
            if (checksum != 63963) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_constructor_territorygame_new` checksum `63963`, library returned `{checksum}`");
            }
        }
        
        { 
            // Covers the usagelog constructor, the final check. Once it passes, control returns to
            // the static constructor, which then registers the log sink.
            var checksum = uniffi_misavo_checksum_constructor_usagelog_new();
            if (checksum != 46447) {
                throw new UniffiContractChecksumException($"uniffi.misavo: uniffi bindings expected function `uniffi_misavo_checksum_constructor_usagelog_new` checksum `46447`, library returned `{checksum}`");
            }
        }
    }
}
