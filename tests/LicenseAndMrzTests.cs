/*
 * Tests for the license API and the MRZ helper, checked through the ErrorCode carried by
 * DocumentException or through plain return values. The license tests run with no valid license
 * present, so every activation, check and query is expected to fail with a specific LicenseError,
 * while hardware codes are read from this Linux host. The MRZ tests use the ICAO specimens for all
 * three layouts. They expect Check to return false on a bad check digit or a wrong length, but
 * Check and Decode to throw InvalidParameter on a request they cannot serve.
 */
using galnerix.Document;
using Xunit;

namespace galnerix.Document.Tests;

public class LicenseTests
{
    /// <summary>
    /// Assert.Throws matches the exact type, so a subclass of DocumentException would fail the
    /// test; the helper hands back its ErrorCode for comparison with an enum value cast to int.
    /// </summary>
    static int ErrorOf(Action action) => Assert.Throws<DocumentException>(action).ErrorCode;

    [Fact]
    public void ActivationIsRefusedByTheServer()
    {
        var code = DocumentLicense.GetHostHardwareCode(LicenseHardwareCodeType.LinuxOs);
        // A fresh Guid file name guarantees that no license file exists at this path before
        // activation.
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".lic");
        Assert.Equal((int)LicenseError.InvalidCredentials, ErrorOf(() => DocumentLicense.Activate(code, "user", "secret", "product", "", path)));
        Assert.Equal((int)LicenseError.InvalidSerial, ErrorOf(() => DocumentLicense.ActivateSerialKeyBuffer(code, "SERIAL", "")));
        Assert.Equal((int)LicenseError.LicenseNotFound, ErrorOf(() => DocumentLicense.Reactivate(code, "product", path)));
        // The refused activations must not leave a license file behind at the target path.
        Assert.False(File.Exists(path));
        // A null hardware code gives InvalidParameter, not the InvalidCredentials that the same
        // call gives with a real code.
        Assert.Equal((int)LicenseError.InvalidParameter, ErrorOf(() => DocumentLicense.Activate(null, "user", "secret", "product", "", path)));
    }

    [Fact]
    public void NoLicenseFileOrDataIsValid()
    {
        var missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".lic");
        Assert.Equal((int)LicenseError.LicenseNotFound, ErrorOf(() => DocumentLicense.CheckLicense(missing)));
        // GetTempFileName creates the file, so CheckLicense finds it and rejects its text as
        // InvalidLicense instead of reporting LicenseNotFound.
        var existing = Path.GetTempFileName();
        File.WriteAllText(existing, "licence");
        Assert.Equal((int)LicenseError.InvalidLicense, ErrorOf(() => DocumentLicense.CheckLicense(existing)));
        Assert.Equal((int)LicenseError.InvalidLicense, ErrorOf(() => DocumentLicense.CheckLicenseWithCard(existing)));
        File.Delete(existing);
        // An empty buffer is a parameter error, unlike a file with bad content.
        Assert.Equal((int)LicenseError.InvalidParameter, ErrorOf(() => DocumentLicense.CheckLicenseBuffer(new byte[0])));
        // No call above accepted a license, so the remaining-days and owner queries report
        // LicenseNotFound.
        Assert.Equal((int)LicenseError.LicenseNotFound, ErrorOf(() => DocumentLicense.GetRemainingDays()));
        Assert.Equal((int)LicenseError.LicenseNotFound, ErrorOf(() => DocumentLicense.GetLicenseOwner()));
    }

    [Fact]
    public void HardwareCodesComeFromThisMachine()
    {
        var code = DocumentLicense.GetHostHardwareCode(LicenseHardwareCodeType.LinuxOs);
        // The code is sixteen uppercase hex digits, and a second call gives the same value.
        Assert.Matches("^[0-9A-F]{16}$", code);
        Assert.Equal(code, DocumentLicense.GetHostHardwareCode(LicenseHardwareCodeType.LinuxOs));
        // Only the Linux host type works on this machine; asking for the Windows host code gives
        // DeviceNotCompatible.
        Assert.Equal((int)LicenseError.DeviceNotCompatible, ErrorOf(() => DocumentLicense.GetHostHardwareCode(LicenseHardwareCodeType.WindowsOs)));
        // The temp directory serves as the drive path, and the code derived from it must differ
        // from the host code.
        var drive = DocumentLicense.GetExternalDriveHardwareCode(LicenseHardwareCodeType.WindowsUsb, Path.GetTempPath());
        Assert.NotEqual(code, drive);
        // Leaving out the drive path gives InvalidParameter.
        Assert.Equal((int)LicenseError.InvalidParameter, ErrorOf(() => DocumentLicense.GetExternalDriveHardwareCode(LicenseHardwareCodeType.WindowsUsb)));
    }
}

public class MrzHelperTests
{
    // ICAO Doc 9303 specimens.
    const string Td1 = "I<UTOD231458907<<<<<<<<<<<<<<<\n7408122F1204159UTO<<<<<<<<<<<6\nERIKSSON<<ANNA<MARIA<<<<<<<<<<";
    const string Td2 = "I<UTOERIKSSON<<ANNA<MARIA<<<<<<<<<<<\nD231458907UTO7408122F1204159<<<<<<<6";
    const string Td3 = "P<UTOERIKSSON<<ANNA<MARIA<<<<<<<<<<<<<<<<<<<\nL898902C36UTO7408122F1204159ZE184226B<<<<<10";

    [Theory]
    [InlineData(Td1, MrzType.Td1)]
    [InlineData(Td2, MrzType.Td2)]
    [InlineData(Td3, MrzType.Td3)]
    public void CheckHoldsOnSpecimensAndFailsOnAChangedDigit(string mrz, MrzType type)
    {
        Assert.True(MrzHelper.Check(mrz, type));
        // Check accepts the lines joined without breaks, and also with CRLF breaks plus a trailing
        // newline.
        Assert.True(MrzHelper.Check(mrz.Replace("\n", "") , type));
        Assert.True(MrzHelper.Check(mrz.Replace("\n", "\r\n") + "\n", type));
        // 7408122 is the birth date 740812 and its check digit: weights 7,3,1 give 49+12+0+56+3+2
        // = 122, and 122 mod 10 = 2, so a 3 in that place must fail.
        Assert.False(MrzHelper.Check(mrz.Replace("7408122", "7408123"), type));
        // An extra filler character yields false rather than an exception, so a wrong length
        // counts as a failed check.
        Assert.False(MrzHelper.Check(mrz + "<", type));
    }

    [Fact]
    public void DecodeSplitsTheFieldsOfATd3()
    {
        using var fields = MrzHelper.Decode(Td3, MrzType.Td3);
        // Given names come back with the filler between them turned into a space, the document
        // number loses its check digit 6, and dates stay raw YYMMDD.
        Assert.Equal(("ERIKSSON", "ANNA MARIA", "L898902C3", "740812", "120415"),
            (fields["LastName"], fields["FirstName"], fields["DocumentNumber"], fields["DateOfBirth"], fields["DateOfExpiry"]));
        Assert.Equal(("P", "UTO", "UTO", "F", "ZE184226B"),
            (fields["DocumentCode"], fields["IssuingState"], fields["Nationality"], fields["Sex"], fields["OptionalData"]));
    }

    [Fact]
    public void DecodeSplitsTheFieldsOfATd1()
    {
        using var fields = MrzHelper.Decode(Td1, MrzType.Td1);
        // In TD1 the document number follows the issuing state on the first line, and its check
        // digit 7 is dropped as in TD3.
        Assert.Equal(("ERIKSSON", "ANNA MARIA", "D23145890", "740812", "120415", "I"),
            (fields["LastName"], fields["FirstName"], fields["DocumentNumber"], fields["DateOfBirth"], fields["DateOfExpiry"], fields["DocumentCode"]));
    }

    [Fact]
    public void HelperRejectsBadRequests()
    {
        int ErrorOf(Action action) => Assert.Throws<DocumentException>(action).ErrorCode;
        // Unlike a bad check digit, a None type or null text throws InvalidParameter instead of
        // returning false.
        Assert.Equal((int)DocumentError.InvalidParameter, ErrorOf(() => MrzHelper.Check(Td3, MrzType.None)));
        Assert.Equal((int)DocumentError.InvalidParameter, ErrorOf(() => MrzHelper.Check(null, MrzType.Td3)));
        // Decode throws when the text does not fit the given layout, here TD2 lines read as TD3,
        // and it also throws for the Other type.
        Assert.Equal((int)DocumentError.InvalidParameter, ErrorOf(() => MrzHelper.Decode(Td2, MrzType.Td3)));
        Assert.Equal((int)DocumentError.InvalidParameter, ErrorOf(() => MrzHelper.Decode(Td3, MrzType.Other)));
    }
}
