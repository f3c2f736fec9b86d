/*
 * Marks which sessions have periodic or compressed waveform channels and, for each day, which of
 * those channels have wavelets falling on that day, then writes the results back into the shared
 * session and day storage objects. Summarize drives the work: it rebuilds the waveform session
 * index from sessionStorage, then walks dayStorage's sessions grouped by day and tests each
 * session's channels against that day. For day summaries it also appends day-relative copies of
 * periodic channels to the day storage. Every wavelet Start passes through dateConverter before it
 * is compared with a day key, so both are compared directly as DateTime values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zentevik.Obtedex.TherapyDataContainers.PTD.Periodic;
using Zentevik.Obtedex.TherapyDataContainers.PSTD;
using Zentevik.Obtedex.TherapyDataContainers.PTD;
using Zentevik.Obtedex.TherapyDataContainers.PTD.Statistics;

namespace Zentevik.Obtedex.TherapySummarization.PTD
{
    /// <summary>
    /// This class summarizes periodic waveforms per session and per day and aggregates them in 
    /// SessionSummarization and DaySummarization respectively.
    /// </summary>
    internal class PTDWaveformSummarizer
    {
        #region Private Fields
        // persistent data needed by this class
        private IDictionary<uint, SessionInfo> waveformSessionsBySid;
        /// <summary>
        /// Channels of each session, keyed by session ID. The waveform index and the per-day tests
        /// both look sessions up here, so a session absent from this dictionary never counts as
        /// having a waveform.
        /// </summary>
        private IDictionary<uint, List<Channel>> channels;
        /// <summary>
        /// Maps a wavelet's Start to the DateTime compared against day boundaries. When it is null,
        /// IsWaveformInDay returns false for every session.
        /// </summary>
        private PTDSummarizer.DateWSleepZone dateConverter;
        private SessionSummarization sessionStorage;
        private DaySummarization dayStorage;
        /// <summary>
        /// Only SummarizationType.Day makes the per-day pass build day-relative periodic channels;
        /// other types only mark waveforms and channel types.
        /// </summary>
        private SummarizationType _summaryType;
        #endregion

        #region Constructor
        /// <summary>
        /// Only stores references, and nothing is computed until Summarize runs. Changes made to
        /// the storage objects after construction are therefore seen by Summarize.
        /// </summary>
        public PTDWaveformSummarizer(IDictionary<uint, List<Channel>> channelsToSummarize,
            PTDSummarizer.DateWSleepZone dateConverterDelegate,
            SessionSummarization sStorage, DaySummarization dStorage, SummarizationType summaryType)
        {
            this.channels = channelsToSummarize;
            this.dateConverter = dateConverterDelegate;
            this.sessionStorage = sStorage;
            this.dayStorage = dStorage;
            _summaryType = summaryType;
        }
        #endregion

        /// <summary>
        /// Rebuilds waveformSessionsBySid from scratch on each call, keeping only sessions with at
        /// least one periodic or compressed channel type. It also sets every session's
        /// ChannelTypes, which is empty for sessions without such channels. Dictionary.Add throws
        /// ArgumentException if two session infos share a SessionID.
        /// </summary>
        private void initialize()
        {
            // make a dictionary of waveform sessions by id
            waveformSessionsBySid = new Dictionary<uint, SessionInfo>();
            foreach (SessionInfo info in sessionStorage.GetSessionInfo().Values)
            {
                IList<PeriodicChannelTypes> ctypesInfo = GetWaveFormChannelTypes(info);
                info.ChannelTypes = ctypesInfo;
                if (ctypesInfo.Count > 0)
                {
                    // This class only ever sets HasWaveForm to true and never clears it, so a true
                    // value from an earlier run stays.
                    info.HasWaveForm = true;
                    waveformSessionsBySid.Add(info.SessionID, info);
                }
            }
        }

        /// <summary>
        /// Returns list of periodic channel types, if the passed-in summarized session has waveforms of 
        /// any periodic channel(s)
        /// </summary>
        private IList<PeriodicChannelTypes> GetWaveFormChannelTypes(SessionInfo info)
        {
            // Each distinct channel type is added once, in the order first met, so two channels of
            // the same type give one entry.
            IList<PeriodicChannelTypes> ctypes = new List<PeriodicChannelTypes>();

            // Scans every key for the session's ID, then fetches the channels with TryGetValue.
            // The result is empty when the session has no channels.
            foreach (uint sid in channels.Keys)
            {
                if (sid == info.SessionID)
                {
                    List<Channel> sessionChannels = null;
                    if (channels.TryGetValue(sid, out sessionChannels))
                    {
                        foreach (Channel channel in sessionChannels)
                        {
                            // ChannelType tells the kind, and the cast depends on it. Periodic and
                            // compressed channels contribute their types; any other kind is
                            // ignored.
                            if (channel.ChannelType == PeriodWaveletTypes.PeriodicWaveletType)
                            {
                                PeriodicChannel periodicChannel = (PeriodicChannel)channel;
                                if (!ctypes.Contains(periodicChannel.ChannelInfo.ChannelType))
                                {
                                    ctypes.Add(periodicChannel.ChannelInfo.ChannelType);
                                }
                            }
                            else if (channel.ChannelType == PeriodWaveletTypes.CompressedWaveletType)
                            {
                                CompressedChannel compressedChannel = (CompressedChannel)channel;
                                if (!ctypes.Contains(compressedChannel.ChannelInfo.ChannelType))
                                {
                                    ctypes.Add(compressedChannel.ChannelInfo.ChannelType);
                                }
                            }
                        }
                    }
                }
            }
            return ctypes;
        }

        /// <summary>
        /// This calculates the day-specific periodic summarized waveforms per session, and adds to the DaysSummarization
        /// data in DayStorage class
        /// </summary>
        internal void Summarize()
        {
            // Must run first, because the loop below reads waveformSessionsBySid, which is null
            // before the first call.
            initialize();

            // Maps each day to the sessions intersecting it. A session listed under several days
            // is tested separately for each day.
            IDictionary<DateTime, SortedList<DateTime, DaySessionInfo>> dayProportionedSessions = dayStorage.GetSessionsIntersectingDay();
            foreach (KeyValuePair<DateTime, SortedList<DateTime, DaySessionInfo>> dayProportionedSessionsInfoSameDay in dayProportionedSessions)
            {
                SortedList<DateTime, DaySessionInfo> dayProportionedSessionsInfo = dayProportionedSessionsInfoSameDay.Value;

                foreach (DaySessionInfo dayProportionedSessionWithWaveForm in dayProportionedSessionsInfo.Values)
                {
                    // Sessions not in the waveform index are skipped and left untouched.
                    if (waveformSessionsBySid.ContainsKey(dayProportionedSessionWithWaveForm.SessionInfo.SessionID))
                    {
                        IList<PeriodicChannelTypes> periodicChannelTypes = new List<PeriodicChannelTypes>();
                        IList<RelativeTimePeriodicChannel> relativeTimePeriodicChannels;
                        // checking for wave form
                        if (this.IsWaveFormOfSessionInDay(dayProportionedSessionsInfoSameDay.Key, dayProportionedSessionWithWaveForm, out periodicChannelTypes, out relativeTimePeriodicChannels))
                        {
                            // HasWaveForm is only raised here, so a session with no wavelet on
                            // this day keeps whatever value it already had.
                            dayProportionedSessionWithWaveForm.SessionInfo.HasWaveForm = true;
                        }

                        // The out list is assigned even when the test returns false early, so
                        // reading Count is safe. It is non-empty only for day summaries with
                        // periodic wavelets on this day.
                        if (relativeTimePeriodicChannels.Count > 0)
                        {
                            // This local hides the field of the same name. It is the day storage's
                            // list of day-relative channels: a list is created for a day key on
                            // first use, and every later session of that day appends to it.
                            SortedList<DateTime, List<RelativeTimePeriodicChannel>> channels = dayStorage.GetRelativeTimePeriodicChannels();
                            if (!channels.ContainsKey(dayProportionedSessionsInfoSameDay.Key))
                            {
                                channels.Add(dayProportionedSessionsInfoSameDay.Key, new List<RelativeTimePeriodicChannel>());
                            }

                            channels[dayProportionedSessionsInfoSameDay.Key].AddRange(relativeTimePeriodicChannels);
                        }

                        // Replaces ChannelTypes with only the types found on this day. If one
                        // SessionInfo object is listed under several days, the day visited last
                        // decides the value.
                        dayProportionedSessionWithWaveForm.SessionInfo.ChannelTypes = periodicChannelTypes;
                    }
                }
            }
        }

        #region Private Methods

        /// <summary>
        /// Returns whether the passed-in day-proportioned session is a waveform
        /// </summary>
        private bool IsWaveFormOfSessionInDay(
            DateTime day, DaySessionInfo dayProportionedSessionWithWaveForm, 
            out IList<PeriodicChannelTypes> channelTypes, out IList<RelativeTimePeriodicChannel> relativePeriodicChannels)
        {
            // Both outs are assigned before any return, so callers can read them after a false
            // result.
            channelTypes = new List<PeriodicChannelTypes>();
            relativePeriodicChannels = new List<RelativeTimePeriodicChannel>();

            if (dayProportionedSessionWithWaveForm == null)
                return false;

            List<Channel> sessionChannels;
            // make sure the channels exist for the session ID to do the check of whether session has a wave form.
            if (!channels.TryGetValue(dayProportionedSessionWithWaveForm.SessionInfo.SessionID, out sessionChannels))
                return false;

            // The session ID is passed along so that day-relative wavelets are tagged with the
            // session they came from.
            bool result = this.IsWaveformInDay(day, sessionChannels, dayProportionedSessionWithWaveForm.SessionInfo.SessionID, out channelTypes, out relativePeriodicChannels);

            return result;
        }

        /// <summary>
        /// Returns whether the periodic channels in the passed-in session indicate the session is a waveform
        /// </summary>
        private bool IsWaveformInDay(DateTime day, List<Channel> sessionChannels, uint sessionID, out IList<PeriodicChannelTypes> channelTypes, out IList<RelativeTimePeriodicChannel> relativeChannels)
        {
            relativeChannels = new List<RelativeTimePeriodicChannel>();
            channelTypes = new List<PeriodicChannelTypes>();
            PeriodicChannelTypes currentType = PeriodicChannelTypes.ChannelInvalid;

            bool isWaveFormExistingInDay = false;
            // An empty channel list or a null dateConverter gives false with empty outputs. The
            // day tests below call dateConverter without a null check of their own, so this check
            // guards them.
            if (sessionChannels == null || sessionChannels.Count <= 0 || dateConverter == null)
            {
                isWaveFormExistingInDay = false;
            }
            else
            {
                foreach (Channel channel in sessionChannels)
                {
                    if (channel is PeriodicChannel)
                    {
                        PeriodicChannel pc = channel as PeriodicChannel;
                        // A periodic channel counts when any of its wavelets overlaps the day, and
                        // currentType then holds that channel's type.
                        if (this.IsPeriodicWaveformInDay(day, pc, out currentType))
                        {
                            if (!channelTypes.Contains(currentType))
                            {
                                channelTypes.Add(currentType);
                            }

                            // Day-relative copies are built only for day summaries and only from
                            // periodic channels.
                            if (_summaryType == SummarizationType.Day)
                            {
                                RelativeTimePeriodicChannel relativePeriodicChannel = this.GetRelativeTimePeriodicChannel(day, pc, sessionID);
                                relativeChannels.Add(relativePeriodicChannel);
                            }
                            isWaveFormExistingInDay = true;
                        }
                    }
                    else if (channel is CompressedChannel)
                    {
                        // Compressed channels report their type and set the flag, but never
                        // contribute day-relative data.
                        if (this.IsCompressedWaveformInDay(day, channel as CompressedChannel, out currentType))
                        {
                            if (!channelTypes.Contains(currentType))
                            {
                                channelTypes.Add(currentType);
                            }
                            isWaveFormExistingInDay = true;
                        }
                    }
                    else
                    {
                        isWaveFormExistingInDay = false;
                    }
                }
            }

            return isWaveFormExistingInDay;
        }

        /// <summary>
        /// Copies the channel's type, range and period into a new day-relative channel. It then
        /// adds one wavelet for each original wavelet touching the day, trimmed to the samples
        /// inside [day, nextDay) and timed from day. The index arithmetic treats sample i as
        /// falling at the wavelet start plus i periods.
        /// </summary>
        private RelativeTimePeriodicChannel GetRelativeTimePeriodicChannel(DateTime day, PeriodicChannel periodicChannel, uint sessionID)
        {
            RelativeTimePeriodicChannel relativePeriodicChannel = new RelativeTimePeriodicChannel(
                periodicChannel.ChannelInfo.ChannelType,
                periodicChannel.ChannelInfo.MinOfRange,
                periodicChannel.ChannelInfo.MaxOfRange,
                periodicChannel.ChannelInfo.PeriodInMilliseconds);

            DateTime nextDay = (day + TimeSpan.FromDays(1));

            foreach (PeriodicWavelet periodicWavelet in periodicChannel.WaveLets.Values)
            {
                DateTime waveLetDate = dateConverter(periodicWavelet.Start);
                TimeSpan waveLetDuration = periodicChannel.DurationOfWavelet(periodicWavelet);
                DateTime waveLetEndTime = waveLetDate + waveLetDuration;

                // Skips wavelets that end before day or start at or after nextDay. A wavelet
                // ending exactly at day is not skipped and goes to the trimming branch.
                if (waveLetEndTime < day || waveLetDate >= nextDay)
                {
                    // Out of the range - ignore it
                    continue;
                }

                // The waveform is partially or completely in the day. 
                // Calculate the summarized data
				
                if (waveLetDate >= day && waveLetDate < nextDay && waveLetEndTime < nextDay)
                {
                    // The whole wavelet lies inside the day, so all samples are kept and only the
                    // start is shifted. For example, a wavelet starting 2.5 hours after day gets a
                    // relative start of 2:30:00.
                    TimeSpan startRelativeTime = waveLetDate - day;
                    List<float> periodicDataList = periodicWavelet.PeriodicData;
                    RelativeTimePeriodicWavelet relativePeriodicWavelet = new RelativeTimePeriodicWavelet(startRelativeTime, sessionID, periodicDataList);
                    relativePeriodicChannel.AddWavelet(relativePeriodicWavelet);
                }
                else
                {
                    // Calculate indexes 
                    int startIndex = 0;
                    // The default range is all samples, and each day boundary the wavelet crosses
                    // narrows one end.
                    int endIndex = periodicWavelet.PeriodicData.Count;
                    TimeSpan startRelativeTime = waveLetDate - day;
                    if (waveLetDate < day && waveLetEndTime >= day)
                    {
                        // start index is > 0 (Starts before the day and ends at or after the start of the day)
                        startRelativeTime = TimeSpan.Zero;
                        TimeSpan difference = day - waveLetDate;
                        // Drops the samples before day. For example, a wavelet starting 10.5 s
                        // before day with a 1000 ms period gives 10500 / 1000 = 10.5, truncated to
                        // startIndex 10, and its relative start is pinned to zero.
                        startIndex = (int)(difference.TotalMilliseconds / periodicChannel.ChannelInfo.PeriodInMilliseconds);
                    }
                    if (waveLetEndTime >= nextDay && waveLetDate < nextDay)
                    {
                        // endIndex is less than the end of the wavelet (Starts in day and ends in the day the next day)
                        TimeSpan difference = nextDay - waveLetDate;
                        // Drops the samples from nextDay on. For example, a wavelet starting 20 s
                        // before nextDay with a 1000 ms period gives endIndex 20 and keeps indexes
                        // 0 to 19. A wavelet spanning the whole day is trimmed at both ends.
                        endIndex = (int)(difference.TotalMilliseconds / periodicChannel.ChannelInfo.PeriodInMilliseconds);
                    }

                    // Create relative time wavelet
                    List<float> periodicDataList = periodicWavelet.PeriodicData.GetRange(startIndex, endIndex - startIndex);
                    // GetRange throws ArgumentException if endIndex is above the sample count or
                    // below startIndex. It returns a new list, whereas the untrimmed branch passes
                    // the wavelet's own PeriodicData list to the constructor.
                    RelativeTimePeriodicWavelet relativePeriodicWavelet = new RelativeTimePeriodicWavelet(startRelativeTime, sessionID, periodicDataList);
                    relativePeriodicChannel.AddWavelet(relativePeriodicWavelet);
                }
            }

            return relativePeriodicChannel;
        }

        /// <summary>
        /// Returns true if any wavelet starts in [day, nextDay), ends in [day, nextDay), or starts
        /// at or before day and ends after nextDay. For example, a wavelet from one hour before day
        /// to two hours after it matches through its end. All wavelets are scanned, with no early
        /// exit.
        /// </summary>
        private bool IsPeriodicWaveformInDay(DateTime day, PeriodicChannel channel, out PeriodicChannelTypes channelType)
        {
            // A null channel, or one with no overlapping wavelet, yields false with
            // ChannelInvalid.
            channelType = PeriodicChannelTypes.ChannelInvalid;

            bool result = false;
            if (channel == null)
            {
                result = false;
            }
            else
            {
                DateTime nextDay = (day + TimeSpan.FromDays(1));
                foreach (PeriodicWavelet periodicWavelet in channel.WaveLets.Values)
                {
                    // Depends on dateConverter being non-null, which IsWaveformInDay checks before
                    // calling.
                    DateTime periodicWaveletDate = dateConverter(periodicWavelet.Start);
                    TimeSpan periodicWaveletPeriodDuration = channel.DurationOfWavelet(periodicWavelet);
                    DateTime periodicWaveletEndTime = periodicWaveletDate + periodicWaveletPeriodDuration;
                    if ((periodicWaveletDate >= day && periodicWaveletDate < nextDay)     // Starts or ends in the day
                        || (periodicWaveletEndTime >= day && periodicWaveletEndTime < nextDay)
                        || (periodicWaveletDate <= day && periodicWaveletEndTime > nextDay))  // Takes up the entire day
                    {
                        channelType = channel.ChannelInfo.ChannelType;
                        result = true;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns true if the compressed channel's date are fully or partially in the range of 'day' passed-in
        /// </summary>
        private bool IsCompressedWaveformInDay(DateTime day, CompressedChannel channel, out PeriodicChannelTypes channelType)
        {
            // Uses the same three overlap clauses and the same false and ChannelInvalid result as
            // the periodic test.
            channelType = PeriodicChannelTypes.ChannelInvalid;

            bool result = false;
            if (channel == null)
            {
                result = false;
            }
            else
            {
                DateTime nextDay = (day + TimeSpan.FromDays(1));
                foreach (CompressedWavelet waveLet in channel.WaveLets.Values)
                {
                    DateTime waveLetDate =  dateConverter(waveLet.Start);
					
                    // The duration comes from the static CompressedChannel.DurationOfWavelet
                    // rather than from an instance method.
                    TimeSpan compressedChannelPeriod = CompressedChannel.DurationOfWavelet(waveLet);
                    DateTime compressedWaveletEndTime = waveLetDate + compressedChannelPeriod;
                    if ((waveLetDate >= day && waveLetDate < nextDay)
                        || (compressedWaveletEndTime >= day && compressedWaveletEndTime < nextDay)
                        || (waveLetDate <= day && compressedWaveletEndTime > nextDay))  // Takes up the entire day
                    {
                        channelType = channel.ChannelInfo.ChannelType;
                        result = true;
                    }
                }
            }

            return result;
        }
        #endregion
    }
}
