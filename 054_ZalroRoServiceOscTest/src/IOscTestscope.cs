using ZalroRo.DeviceControlTask;
using ZalroRo.DeviceValue;
using ZalroRo.Service.Oscilloscope;
using System.Collections.Generic;

namespace ZalroRo.Service.OscTest
{
    /// <summary>
    /// Interface pour la tâche Oscilloscope.
    /// </summary>
    public interface IOscTestscope : ITask
    {
        /// <summary>
        /// Liste des donnأ©es d`oscilloscope.
        /// </summary>
        /// <remarks>
        ///Liste pour Mesuredata.
        /// </remarks>
        List<MeasurementData> MeasuredDataList { get; }

        /// <summary>
        /// Liste des donnأ©es d`oscilloscope.
        /// </summary>
        /// <remarks>
        /// Liste pour MeasurementIOData.
        /// </remarks>
        List<MeasurementIOData> MeasuredIODataList { get; }

        /// <summary>
        /// Plage de mأ©moire de donnأ©es
        /// </summary>
        /// <remarks>
        /// Plage de mأ©moire de donnأ©es en cours de retour dans l`unitأ©.
        /// </remarks>
        MemoryRange UnitMemory { get; set; }

        /// <summary>
        /// Plage de mأ©moire de donnأ©es
        /// </summary>
        /// <remarks>
        /// Plage de mأ©moire de donnأ©es en cours de retour dans l`pour l`أ©tat.
        /// </remarks>
        MemoryRange StatusSupportMemory { get; set; }

        /// <summary>
        /// Plage de mأ©moire de donnأ©es
        /// </summary>
        /// <remarks>
        /// Plage de mأ©moire de donnأ©es en cours de retour dans l`pour l`appareil.
        /// </remarks>
        MemoryRange DeviceSupportMemory { get; set; }

        /// <summary>
        /// Plage de mأ©moire de donnأ©es
        /// </summary>
        /// <remarks>
        /// Plage de mأ©moire de donnأ©es en cours de retour dans l`pour l`alarme.
        /// </remarks>
        MemoryRange AlarmSupportMemory { get; set; }

        /// <summary>
        /// Plage de mأ©moire de donnأ©es
        /// </summary>
        /// <remarks>
        /// Plage de mأ©moire de donnأ©es en cours de retour dans l`pour l`avertissement.
        /// </remarks>
        MemoryRange WarningSupportMemory { get; set; }

        /// <summary>
        /// Plage de mأ©moire de donnأ©es
        /// </summary>
        /// <remarks>
        /// Plage de mأ©moire de donnأ©es en cours de retour dans l`pour l`avis.
        /// </remarks>
        MemoryRange NotificationSupportMemory { get; set; }

        /// <summary>
        /// Plage de mأ©moire de donnأ©es
        /// </summary>
        /// <remarks>
        /// Plage de mأ©moire de donnأ©es en cours de retour dans l`pour l`encodeur.
        /// </remarks>
        MemoryRange EncoderSupportMemory { get; set; }

        /// <summary>
        /// Plage de mأ©moire de donnأ©es
        /// </summary>
        /// <remarks>
        /// Plage de mأ©moire de donnأ©es en cours de retour pour le corps du moteur.
        /// </remarks>
        MemoryRange MotorSupportMemory { get; set; }

        /// <summary>
        /// Liste des plages de mأ©moire de donnأ©es
        /// </summary>
        /// <remarks>
        /// Liste des plages de mأ©moire de donnأ©es dans l`أ©tat de l`unitأ© de retour.
        /// </remarks>
        List<MemoryRange> StatusInfoMemoryList { get; set; }

        /// <summary>
        /// Liste des plages de mأ©moire de donnأ©es
        /// </summary>
        /// <remarks>
        /// Liste des plages de mأ©moire de donnأ©es dans l`أ©tat du dispositif de retour.
        /// </remarks>
        List<MemoryRange> DeviceStatusMemoryList { get; set; }

        /// <summary>
        /// Liste des plages de mأ©moire de donnأ©es
        /// </summary>
        /// <remarks>
        /// Liste des plages de mأ©moire de donnأ©es dans l`أ©tat de l`alarme de retour.
        /// </remarks>
        List<MemoryRange> AlarmStatusMemoryList { get; set; }

        /// <summary>
        /// Liste des plages de mأ©moire de donnأ©es
        /// </summary>
        /// <remarks>
        /// Liste des plages de mأ©moire de donnأ©es dans l`أ©tat d`avertissement de retour.
        /// </remarks>
        List<MemoryRange> WarningStatusMemoryList { get; set; }

        /// <summary>
        /// Liste des plages de mأ©moire de donnأ©es
        /// </summary>
        /// <remarks>
        /// Liste des plages de mأ©moire de donnأ©es dans l`أ©tat d`avis de retour.
        /// </remarks>
        List<MemoryRange> NotificationStatusMemoryList { get; set; }

        /// <summary>
        /// Liste des plages de mأ©moire de donnأ©es
        /// </summary>
        /// <remarks>
        /// Liste des plages de mأ©moire de donnأ©es dans l`أ©tat de l`encodeur de retour.
        /// </remarks>
        List<MemoryRange> EncoderStatusMemoryList { get; set; }

        /// <summary>
        /// Liste des plages de mأ©moire de donnأ©es
        /// </summary>
        /// <remarks>
        /// Liste des plages de mأ©moire de donnأ©es dans l`أ©tat du corps du moteur de retour.
        /// </remarks>
        List<MemoryRange> MotorStatusMemoryList { get; set; }

        /// <summary>
        /// Donnأ©es d`oscilloscope arrأھtأ©es.
        /// </summary>
        /// <remarks>
        /// Retour des donnأ©es de mesure de l`oscilloscope lorsqu`il est arrأھtأ© ou tronquأ©.
        /// </remarks>
        OscilloStoppedData StoppedData { get; }

        /// <summary>
        /// Reçu un événement de données.
        /// </summary>
        /// <remarks>
        /// Gأ©nأ©rأ© lorsqu`il a reأ§u les donnأ©es.
        /// </remarks>
        event DataRecievedEventHandler DataRecieved;

        /// <summary>
        /// Reçu un événement de données.
        /// </summary>
        /// <remarks>
        /// Gأ©nأ©rأ© lorsqu`il a reأ§u les donnأ©es.
        /// </remarks>
        event DataRecievedEventHandler IODataRecieved;

        /// <summary>
        /// Une erreur s`est produite dans l`oscilloscope.
        /// </summary>
        /// <remarks>
        ///Une erreur s`est produite dans l`oscilloscope.
        /// </remarks>
        event OscilloErrorEventHandler OscilloError;

        /// <summary>
        /// Retournez les donnأ©es de valeur maximale dans la plage de temps d`oscilloscope.
        /// </summary>
        /// <param name="fromTimeIndex">Index de dأ©but de l`plage de temps</param>
        /// <param name="toTimeIndex">Index de fin de plage de temps</param>
        /// <returns>Donnأ©es maximales de l`oscilloscope</returns>
        MeasurementData GetMaxMeasurementData(int fromTimeIndex, int toTimeIndex);

        /// <summary>
        /// Retournez les donnأ©es de valeur minimales dans la plage de temps d`oscilloscope.
        /// </summary>
        /// <param name="fromTimeIndex">Index de dأ©but de l`plage de temps</param>
        /// <param name="toTimeIndex">Index de fin de plage de temps</param>
        /// <returns>Les donnأ©es minimales de l`oscilloscope</returns>
        MeasurementData GetMinMeasurementData(int fromTimeIndex, int toTimeIndex);

        /// <summary>
        /// Retoure la diffأ©rence entre les valeurs maximale et minimale dans la plage de temps de l`oscilloscope.
        /// </summary>
        /// <param name="fromTimeIndex">Index de dأ©but de l`plage de temps</param>
        /// <param name="toTimeIndex">Index final de la plage de temps</param>
        /// <returns>Diffأ©rence entre la valeur maximale et la valeur minimale de l`oscilloscope</returns>
        MeasurementData GetDiffMeasurementData(int fromTimeIndex, int toTimeIndex);


        /// <summary>
        /// Enregistrez les donnأ©es d`oscilloscope sous forme de fichier.
        /// </summary>
        /// <param name="filePath">Chemin de sauvegarde</param>
        void WriteOscilloDataFile(string filePath);

        /// <summary>
        /// Enregistrez les donnأ©es d`oscilloscope sous forme de fichier csv.
        /// </summary>
        /// <param name="filePath">Chemin de sauvegarde</param>
        void WriteCsvFile(string filePath);
    }
}
