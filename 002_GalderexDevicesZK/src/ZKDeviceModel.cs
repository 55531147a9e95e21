/*
 * Device models numbered 0 to 16, where ZKDevice (0) is also the default value of an unset field.
 */
namespace Galderex.Devices.ZK;

public enum ZKDeviceModel {
    ZKDevice = 0, // ZK
    US10C = 1,
    US10CR = 2,
    US10MAG = 3,
    US10CB = 4,
    US15C = 5,
    US100 = 6,
    iFace800 = 7,
    uFace800 = 8,
    u300C = 9,
    F300 = 10,
    S922 = 11,
    mFP900 = 12,
    mPalm500 = 13,
    mFace800 = 14,
    mFacePro1000 = 15,
    mFacePro2000 = 16
}
