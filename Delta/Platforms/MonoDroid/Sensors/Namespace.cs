// The activity and the game view import this namespace for the device's sensor classes; no
// sensor class is part of this platform layer (the accelerometer is an input device).
namespace Delta.Platforms.MonoDroid.Sensors
{
}
