/*
 * Checks the settings and About pages through the UI, and the value converters called directly.
 * The settings test changes two values, restarts, reads them back on screen, then resets and reads
 * AppSettings. The About test checks the version shown, which matches the one in the update file,
 * and which links open a browser task. The converter tests pin each converter's mapping in both
 * directions, the inverting parameter "True", how non-bool input is handled, and NegateConverter's
 * per-type negation.
 */
using System;
using System.Globalization;
using System.Windows;
using MPAtool2.Converter;
using Xunit;

namespace MPAtool2.Tests
{
    public class SettingsAndAboutTests
    {
        /// <summary>
        /// The invariant culture keeps the converter results the same whatever the machine's
        /// culture.
        /// </summary>
        private static readonly CultureInfo Culture = CultureInfo.InvariantCulture;

        [Fact]
        public void ChangedSettingsAreKeptAcrossARestartAndResetBringsTheDefaultsBack()
        {
            using (var phone = new PhoneSession())
            {
                phone.Start("cancel");
                phone.Act("tap Settings");
                phone.Act("tap Thumbnail preview");
                phone.Act("tap slider 500");
                phone.Act("quit");

                phone.Start();
                phone.Act("tap Settings");
                // After the restart, the thumbnail preview value must still be off and the
                // vertical resolution must read 600.
                Assert.Contains("Thumbnail preview: Off\n", phone.Screen);
                Assert.Contains("Vertical resolution\nslider 600\n600\n", phone.Screen);
                phone.Act("tap reset");
                // A new AppSettings reads back what the reset stored: thumbnail preview on and a
                // resolution of 500.
                var settings = new AppSettings();
                Assert.True(settings.ThumbnailPreviewSetting);
                Assert.Equal(500, settings.ResolutionSetting);
            }
        }

        [Fact]
        public void AboutShowsTheVersionAndOpensTheTranslatorsAndTheHowTo()
        {
            using (var phone = new PhoneSession())
            {
                phone.Start("cancel");
                phone.Act("tap About");
                // The version shown equals the "1.5.1" in the update file, so no update prompt
                // came up on start.
                Assert.Contains("Beta 1.5.1\nVersion 1.5.1\n", phone.Screen);

                phone.Act("tap Deutsch");
                // Tapping Deutsch must open no browser task; "Your language?" opens the
                // localization site.
                Assert.DoesNotContain("WebBrowserTask", phone.Output.ToString());
                phone.Act("tap Your language?");
                Assert.Contains("WebBrowserTask: http://www.getlocalization.com/MPAtool/", phone.Output.ToString());
                phone.Act("tap how-to");
                Assert.StartsWith("=== HowToPage ===", phone.Screen);
            }
        }

        [Fact]
        public void BooleanConvertersMapBothWaysAndInvertWithTheirParameter()
        {
            // The parameter "True" inverts the result, and a string "true" counts as not true, so
            // it collapses.
            Assert.Equal(Visibility.Visible, new BooleanToVisibilityConverter().Convert(true, null, null, Culture));
            Assert.Equal(Visibility.Collapsed, new BooleanToVisibilityConverter().Convert(true, null, "True", Culture));
            Assert.Equal(Visibility.Collapsed, new BooleanToVisibilityConverter().Convert("true", null, null, Culture));
            // ConvertBack applies the inversion too: Visible with "True" gives false.
            Assert.Equal(false, new BooleanToVisibilityConverter().ConvertBack(Visibility.Visible, null, "True", Culture));

            // This converter starts from the opposite mapping, so true collapses unless the
            // parameter is "True".
            Assert.Equal(Visibility.Collapsed, new BooleanToVisibilityOpConverter().Convert(true, null, null, Culture));
            Assert.Equal(Visibility.Visible, new BooleanToVisibilityOpConverter().Convert(true, null, "True", Culture));
            Assert.Equal(true, new BooleanToVisibilityOpConverter().ConvertBack(Visibility.Collapsed, null, null, Culture));

            Assert.Equal("On", new BooleanToOnOffConverter().Convert(true, null, null, Culture));
            Assert.Equal("Off", new BooleanToOnOffConverter().Convert(true, null, "True", Culture));
            Assert.Equal(true, new BooleanToOnOffConverter().ConvertBack("On", null, null, Culture));
            // Both "On" and, with inversion, "Off" map back to true.
            Assert.Equal(true, new BooleanToOnOffConverter().ConvertBack("Off", null, "True", Culture));

            Assert.Equal(1.0, new BooleanToOpacityConverter().Convert(true, null, null, Culture));
            // True gives full opacity, and with inversion it gives half.
            Assert.Equal(0.5, new BooleanToOpacityConverter().Convert(true, null, "True", Culture));
            Assert.Equal(true, new BooleanToOpacityConverter().ConvertBack(1.0, null, null, Culture));
            Assert.Equal(false, new BooleanToOpacityConverter().ConvertBack(1.0, null, "True", Culture));
        }

        [Fact]
        public void NegateConverterNegatesItsTypesAndRefusesOthers()
        {
            var negate = new NegateConverter();

            Assert.Equal(-2.5, negate.Convert(2.5, null, null, Culture));
            Assert.Equal(-3, negate.Convert(3, null, null, Culture));
            Assert.Equal(-4L, negate.Convert(4L, null, null, Culture));
            // A bool is negated by logical not, a Point and a Thickness by each part, and null
            // passes through; a type that is not handled throws ArgumentException.
            Assert.Equal(false, negate.Convert(true, null, null, Culture));
            Assert.Equal(-1.5f, negate.ConvertBack(1.5f, null, null, Culture));
            Assert.Equal(TimeSpan.FromSeconds(-5), negate.Convert(TimeSpan.FromSeconds(5), null, null, Culture));
            Assert.Equal(new Point(-1, 2), negate.Convert(new Point(1, -2), null, null, Culture));
            Assert.Equal(new Thickness(-1, -2, -3, -4), negate.Convert(new Thickness(1, 2, 3, 4), null, null, Culture));
            Assert.Null(negate.Convert(null, null, null, Culture));
            Assert.Throws<ArgumentException>(() => negate.Convert(new object(), null, null, Culture));
        }

        [Fact]
        public void SliderValueIsRoundedToEvenAndNotWrittenBack()
        {
            // Both results follow round-half-to-even: 3.5 goes to 4 and 2.5 goes to 2; ConvertBack
            // returns null.
            Assert.Equal(4.0, new SliderValueConvertor().Convert(3.5, null, null, Culture));
            Assert.Equal(2.0, new SliderValueConvertor().Convert(2.5, null, null, Culture));
            Assert.Null(new SliderValueConvertor().ConvertBack(2.0, null, null, Culture));
        }
    }
}
