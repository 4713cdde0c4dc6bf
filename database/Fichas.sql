-- Esquema de la base de datos de Fichas (T-SQL). Tablas y columnas tal como las nombran las consultas
-- de la capa Datos, y los parametros (fiParametros) que la capa Control lee por nombre.

CREATE TABLE adPersona (
    adperCodigo INT NOT NULL PRIMARY KEY,
    adperCodigoAlternativo VARCHAR(20) NULL,
    adperNombre VARCHAR(50) NULL,
    adperNombreCompleto VARCHAR(150) NULL,
    adperApellidoMaterno VARCHAR(50) NULL,
    adperApellidoPaterno VARCHAR(50) NULL,
    adperEstado CHAR(1) NOT NULL DEFAULT 'A',
    adperNumeroIdentificacion VARCHAR(20) NULL
);

CREATE TABLE afAfiliado (
    afafiCodigo INT NOT NULL PRIMARY KEY,
    afafiDepartamento INT NOT NULL,
    afafiCiudad VARCHAR(50) NULL,
    afafiFechaNacimiento DATETIME NOT NULL,
    afafiSexo INT NOT NULL,                 -- 3 = varon
    afafiFechaAfiliacion DATETIME NOT NULL,
    afafiFechaBaja DATETIME NULL,
    afafiMatricula VARCHAR(20) NOT NULL,
    afafiNroIDMatricula INT NULL,
    afafiCodigoDeRefencia VARCHAR(20) NULL,
    afafiTipoAfiliado CHAR(1) NOT NULL,     -- T titular, B beneficiario, otro: estudiante
    afafiClaseAfiliado INT NOT NULL,
    afafiParentesco INT NULL,
    afafiTitular INT NOT NULL,
    afafiEstado CHAR(1) NOT NULL DEFAULT 'A'
);

CREATE TABLE afContrato (
    afcontCodigo INT IDENTITY(1,1) PRIMARY KEY,
    afcontAfiliado INT NOT NULL,
    afcontFechaVencimiento DATETIME NOT NULL,
    afcontEstado CHAR(1) NOT NULL DEFAULT 'A'
);

CREATE TABLE fiEspecialidad (
    fiespCodigo INT NOT NULL PRIMARY KEY,
    fiespDescripcion VARCHAR(100) NOT NULL,
    fiespEstado CHAR(1) NOT NULL DEFAULT 'A',
    fiespWeb CHAR(1) NOT NULL DEFAULT 'S',
    fiespBiometrico CHAR(1) NULL
);

CREATE TABLE fiMedico (
    fimeCodigo INT NOT NULL PRIMARY KEY,    -- = adperCodigo del medico
    fimeRegMedico VARCHAR(20) NULL,
    fimeEstado CHAR(1) NOT NULL DEFAULT 'A',
    fimeHorLibre CHAR(1) NULL,
    fimeAtencion CHAR(1) NULL,
    fimeEspecialidad INT NOT NULL,
    usr VARCHAR(20) NULL,
    fhr DATETIME NULL
);

CREATE TABLE fiConsultorio (
    ficonCodigo INT NOT NULL PRIMARY KEY,
    ficonDescripcion VARCHAR(100) NOT NULL,
    ficonDireccion VARCHAR(150) NULL,
    ficonTelf VARCHAR(20) NULL,
    ficonLugar VARCHAR(50) NULL,
    ficonEst CHAR(1) NOT NULL DEFAULT 'A'
);

CREATE TABLE fiHorario (
    fihoCodigoConsultorio INT NOT NULL,
    fihoCodigoMedico INT NOT NULL,
    fihoDia INT NOT NULL,                   -- 0 = domingo
    fihoTurno INT NOT NULL,
    fihoHoraI TIME NOT NULL,
    fihoHoraF TIME NOT NULL,
    fihoCupo INT NOT NULL,
    fihoCupoAd INT NOT NULL DEFAULT 0,
    fihoDiasAntesIni INT NOT NULL,
    fihoHoraIniFichas TIME NOT NULL,
    fihoDiasAntesFin INT NOT NULL,
    fihoHoraFinFichas TIME NOT NULL,
    fihoTipoAsegurado CHAR(1) NOT NULL,     -- A asegurados, E estudiantes
    PRIMARY KEY (fihoCodigoConsultorio, fihoCodigoMedico, fihoDia, fihoTurno, fihoTipoAsegurado)
);

CREATE TABLE fiBloqueo (
    fibloCodigo INT IDENTITY(1,1) PRIMARY KEY,
    fibloMedico INT NOT NULL,
    fibloFecha DATETIME NOT NULL,
    fibloHoraInicio TIME NOT NULL,
    fibloHorafin TIME NOT NULL,
    fibloCantidadFichas INT NOT NULL,
    fibloObservacion VARCHAR(200) NULL
);

CREATE TABLE fiParametros (
    fipaCodigo INT IDENTITY(1,1) PRIMARY KEY,
    fipaNombre VARCHAR(50) NOT NULL UNIQUE,
    fipaDescripcion VARCHAR(200) NULL,
    fipaValor VARCHAR(200) NOT NULL
);

CREATE TABLE fiServicio (
    fiserCodigo INT IDENTITY(1,1) PRIMARY KEY,
    fiserCodTitular INT NOT NULL,
    fiserCodPaciente INT NOT NULL,
    fiserMedico INT NOT NULL,
    fiserFecha DATETIME NOT NULL,
    fhr DATETIME NOT NULL,
    usr VARCHAR(20) NOT NULL
);

CREATE TABLE fiFicha (
    fifiCodigo INT IDENTITY(1,1) PRIMARY KEY,
    fifiServicio INT NOT NULL REFERENCES fiServicio (fiserCodigo),
    fifiFecha DATETIME NOT NULL,
    fifiConsultorio INT NOT NULL,
    fifiDia INT NOT NULL,
    fifiTurno INT NOT NULL,
    fifiHoraPre TIME NOT NULL,
    fifiHoraAt TIME NULL,
    fifiEstado CHAR(1) NOT NULL,            -- A nueva, N el paciente vino, B anulada (fuera de toda cuenta)
    fifiIntExt CHAR(1) NULL,
    fifiNroFicha INT NOT NULL,
    usr VARCHAR(20) NOT NULL,
    fhr DATETIME NOT NULL
);

INSERT INTO fiParametros (fipaNombre, fipaDescripcion, fipaValor) VALUES
    ('FichasPorAsegurado', 'Fichas que un asegurado puede sacar para un dia', '1'),
    ('FichasPorGrupoFamiliar', 'Fichas que el grupo familiar de un titular puede sacar para un dia', '3'),
    ('FichasParaUnMedico', 'Fichas que un asegurado puede sacar con un mismo medico en un dia', '1'),
    ('TipoHorarioInternet', 'NORMAL: segun el horario; DIA: el mismo dia', 'NORMAL'),
    ('HorarioInicioInternetDia', 'Hora de inicio de fichas por internet (modo DIA)', '06:00:00'),
    ('MinAtencionAntesInternetDia', 'Tiempo antes de la atencion en que se cierran las fichas (modo DIA)', '00:30:00'),
    ('TipoHorarioInternetEstudiantes', 'NORMAL o DIA para estudiantes', 'NORMAL'),
    ('HorarioInicioInternetEstudiantesDia', 'Hora de inicio de fichas por internet para estudiantes (modo DIA)', '06:00:00'),
    ('MinAtencionAntesInternetEstudiantesDia', 'Tiempo antes de la atencion en que se cierran las fichas de estudiantes (modo DIA)', '00:30:00'),
    ('PorcentajeFichasInternet', 'Porcentaje de los cupos de un horario que se dan por internet', '50'),
    ('Penalizacion', 'Dias sin fichas despues de una ficha a la que el paciente no asistio', '7'),
    ('LimiteEspecialidades', 'Dias en los que solo se puede sacar ficha de la misma especialidad', '3'),
    ('ExcepcionLimiteEspecialidades', 'Especialidades fuera del limite (codigos separados por coma)', ''),
    ('EspecialidadesMenoresDeEdad', 'Especialidades de pediatria (codigos separados por coma)', ''),
    ('EspecialidadesSexoFemenino', 'Especialidades solo para mujeres (codigos separados por coma)', ''),
    ('LimiteMayorDeEdad', 'Edad hasta la que se atiende en pediatria', '14');
