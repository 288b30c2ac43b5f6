/*
 * Runs the audio manager driver end to end through a fresh AudioManagerRig per test. Each test
 * sends driver commands the way the plug-ins send them, or opens the VMS speaker stream, then
 * checks two things: the decoded command answers and what the test audio server recorded in its
 * State. The cases are connecting and reading the server info, reserving a zone and playing a clip
 * on it, streaming talk frames into an audio session, and the codes the connection command returns
 * for three broken setups. Disposing each rig closes the recorder, disposes the server and deletes
 * the rig's site folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Telvonex.OptimizerCommon.DriverCommands.Aamp;
using Telvonex.OptimizerCommon.Services.SpeakerManager.Pro.AampApiService.Json;
using VideoOS.Platform.DriverFramework.Data;
using Xunit;

namespace Telvonex.Tests.Driver
{
    /// <summary>
    /// The audio manager driver (008) as the host's Recording Server part loads it, against the audio
    /// manager stand-in over HTTPS with its key pinned.
    /// </summary>
    [Collection("VideoOS site")]
    public class AudioManagerDriverTests
    {
        [Fact]
        public void DriverConnectsFillsItsIdentityAndReadsTheServerInfo()
        {
            using (var rig = new AudioManagerRig())
            {
                var container = rig.Recorder.Drivers.ContainerOf(rig.Hardware);
                var product = container.ConfigurationManager.GetProductInformation();
                // The proxy command forwards a server-info request through the driver. Its Data
                // comes back as a JSON string, which is decoded below with the local
                // AampApiResultOf wrapper.
                var proxied = rig.Command<AampProxyResponseData>("POST", "api/v1/proxy", new AampProxyRequestData(AampApiProxyEndpoint.ServerInfo));

                Assert.True(container.ConnectionManager.IsConnected);
                // Only the shape of these values is fixed: six upper-case hex pairs joined by
                // colons for the MAC, and any parseable GUID for the serial.
                Assert.Matches("^([0-9A-F]{2}:){5}[0-9A-F]{2}$", product.MacAddress);
                Assert.True(Guid.TryParse(product.SerialNumber, out _));
                Assert.Equal(HttpStatusCode.OK, proxied.Code);
                // "Test building" is the siteName written into the rig's site file, so a match
                // shows the answer really came from the configured server.
                Assert.Equal("Test building", JsonConvert.DeserializeObject<AampApiResultOf<ServerInfoDto>>(proxied.Data).Data.SiteName);
            }
        }

        [Fact]
        public void AClipPlayedOnAReservationReachesTheServerWithTheReservedTargets()
        {
            using (var rig = new AudioManagerRig())
            {
                // Reserves zone-1 with the custom text "Leave now". The answer reports a VMS
                // speaker channel; the talk test opens the speaker with that channel, and here it
                // must be 0, the rig's first speaker.
                var reservation = rig.Command<CreateReservationResponseData>("POST", "api/v1/reservation",
                    new ReservationRequestData(Methods.Create, new List<string> { "zone-1" }, Guid.Empty, VisualProfileEnabledMode.False, null, "Leave now"));
                // The play request names only the reservation and clip id "2", which the rig's
                // site lists as the Evacuation audio file.
                var played = rig.Command<TriggerAudioClipResponseData>("POST", "api/v1/audio-clip",
                    new TriggerAudioClipRequestData(reservation.ReservationId, new List<string> { "2" }));

                Assert.Equal(HttpStatusCode.OK, reservation.Code);
                Assert.Equal(0, reservation.VmsSpeakerChannel);
                Assert.Equal(HttpStatusCode.OK, played.Code);
                // Code is the driver command's own status and AampCode the status passed on from
                // the audio manager; both must be OK.
                Assert.Equal(HttpStatusCode.OK, played.AampCode);
                // Exactly one play must reach the server. Its targets and custom text can only
                // come from the reservation, because the play request carried neither.
                var play = Assert.Single(rig.Server.State.Plays);
                Assert.Equal(new[] { "2" }, play["audioFiles"].Select(f => (string)f));
                Assert.Equal(new[] { "zone-1" }, play["targets"].Select(t => (string)t));
                Assert.Equal("Leave now", (string)play["customText"]);
            }
        }

        [Fact]
        public void ATalkOnTheReservedSpeakerStreamsItsFramesToAnAudioSession()
        {
            using (var rig = new AudioManagerRig())
            {
                var reservation = rig.Command<CreateReservationResponseData>("POST", "api/v1/reservation",
                    new ReservationRequestData(Methods.Create, new List<string> { "zone-1" }, Guid.Empty, null, null, null));
                // 16-bit mono at 8000 Hz means 320 bytes hold 160 samples, which is 20 ms of
                // audio, matching the 20 ms sleep between sends.
                var header = new AudioHeader { CodecType = 1, CodecSubtype = 0, BitsPerSample = 16, ChannelCount = 1, Frequency = 8000 };
                int ready = 0;
                using (var talk = rig.Recorder.Drivers.OpenSpeaker(rig.Speaker(reservation.VmsSpeakerChannel)))
                {
                    // At most 250 attempts, about 5 s of sleeps, stopping once five sends returned
                    // Ready. The asserts below expect the server to hold exactly those five
                    // frames, so a send that is not Ready must not reach the session.
                    for (int i = 0; i < 250 && ready < 5; i++)
                    {
                        if (talk.Send(header, new byte[320]) == SpeakerStreamStatus.Ready)
                        {
                            ready++;
                        }
                        Thread.Sleep(20);
                    }
                }

                Assert.Equal(5, ready);
                var session = Assert.Single(rig.Server.State.Sessions);
                // Five frames of 320 bytes each give 1600 bytes.
                Assert.Equal(5, session.Frames);
                Assert.Equal(5 * 320, session.Bytes);
                // The talk stream was disposed when its using block ended, before these asserts,
                // so by now the session must have been deleted.
                Assert.True(session.Deleted);
                // "S16" is the sample format that matches the header's 16 bits per sample.
                Assert.Equal("S16", (string)session.Request["codec"]["sampleFormat"]);
                Assert.Equal(new[] { "zone-1" }, session.Request["targets"].Select(t => (string)t));
            }
        }

        /// <summary>What 015 learns from "api/v1/connection" when the server can't be used.</summary>
        [Theory]
        [InlineData("wrong credentials", HttpStatusCode.OK, HttpStatusCode.Unauthorized)]
        [InlineData("pinned key mismatch", HttpStatusCode.BadGateway, null)]
        [InlineData("server down", HttpStatusCode.GatewayTimeout, null)]
        public void ConnectionCommandTellsWhyTheServerCantBeUsed(string fault, HttpStatusCode code, HttpStatusCode? aampCode)
        {
            // Each fault shapes the rig. "wrong credentials" gives the hardware a password the
            // server does not accept, "server down" builds the server without starting it, and
            // "pinned key mismatch" pins a key other than the server's own.
            using (var rig = new AudioManagerRig(password: fault == "wrong credentials" ? "wrong" : "pass", serve: fault != "server down",
                       pinnedKey: fault == "pinned key mismatch" ? "3082010A0282010100AB" : null))
            {
                var connection = rig.Command<ConnectionResponseData>("GET", "api/v1/connection");

                // The driver must stay disconnected in every case; only the reported codes differ.
                Assert.False(rig.Recorder.Drivers.ContainerOf(rig.Hardware).ConnectionManager.IsConnected);
                Assert.Equal(code, connection.Code);
                Assert.Equal(aampCode, connection.AampCode);
                if (fault == "pinned key mismatch")
                {
                    // On a mismatch the command reports the key the server actually presented,
                    // which is Server.PublicKey and not the pinned one.
                    Assert.Equal(rig.Server.PublicKey, connection.CertificateInfo.PublicKeyString);
                }
            }
        }

        /// <summary>
        /// Holds only the Data member of the proxied result, so the rest of that JSON is ignored
        /// when it is decoded.
        /// </summary>
        private class AampApiResultOf<T>
        {
            public T Data { get; set; }
        }
    }
}
