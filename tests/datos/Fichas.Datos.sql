-- Datos de prueba (T-SQL), cargados por el stand-in de SQL Server despues del esquema.
-- Afiliados (matricula / numero de identificacion): cada prueba usa los suyos.
INSERT INTO adPersona (adperCodigo, adperCodigoAlternativo, adperNombre, adperNombreCompleto, adperApellidoMaterno, adperApellidoPaterno, adperEstado, adperNumeroIdentificacion) VALUES
    (1001, 'A1001', 'Juan', 'Juan Perez Rojas', 'Rojas', 'Perez', 'A', '1111'),
    (1003, 'A1003', 'Pedro', 'Pedro Vaca Soliz', 'Soliz', 'Vaca', 'A', '3333'),
    (1004, 'A1004', 'Luis', 'Luis Mendez Rios', 'Rios', 'Mendez', 'A', '4444'),
    (1005, 'A1005', 'Carlos', 'Carlos Suarez Paz', 'Paz', 'Suarez', 'A', '5555'),
    (1006, 'A1006', 'Lucia', 'Lucia Suarez Leon', 'Leon', 'Suarez', 'A', '6666'),
    (1008, 'A1008', 'Jorge', 'Jorge Roca Justiniano', 'Justiniano', 'Roca', 'A', '8888'),
    (1009, 'A1009', 'Maria', 'Maria Aguilera Flores', 'Flores', 'Aguilera', 'A', '9999'),
    (1010, 'A1010', 'Ana', 'Ana Rivero Salvatierra', 'Salvatierra', 'Rivero', 'A', '1010'),
    (1011, 'A1011', 'Rosa', 'Rosa Chavez Parada', 'Parada', 'Chavez', 'A', '1011'),
    (1012, 'A1012', 'Hugo', 'Hugo Melgar Antelo', 'Antelo', 'Melgar', 'A', '1012'),
    (1013, 'A1013', 'Elena', 'Elena Montano Cuellar', 'Cuellar', 'Montano', 'A', '1013'),
    (1014, 'A1014', 'Raul', 'Raul Ibanez Toledo', 'Toledo', 'Ibanez', 'A', '1014'),
    (1015, 'A1015', 'Sara', 'Sara Quiroga Lima', 'Lima', 'Quiroga', 'A', '1015'),
    (1020, 'A1020', 'Nora', 'Nora Vargas Pena', 'Pena', 'Vargas', 'A', '1020'),
    (1021, 'A1021', 'Tomas', 'Tomas Perez Aguilar', 'Aguilar', 'Perez', 'A', '1021'),
    (101, 'M101', 'Roberto', 'Dr. Roberto Arce Gil', 'Gil', 'Arce', 'A', '101'),
    (103, 'M103', 'Silvia', 'Dra. Silvia Ortiz Lara', 'Lara', 'Ortiz', 'A', '103'),
    (104, 'M104', 'Mario', 'Dr. Mario Nava Cruz', 'Cruz', 'Nava', 'A', '104'),
    (107, 'M107', 'Irene', 'Dra. Irene Solis Vera', 'Vera', 'Solis', 'A', '107'),
    (108, 'M108', 'Oscar', 'Dr. Oscar Pinto Saucedo', 'Saucedo', 'Pinto', 'A', '108');

INSERT INTO afAfiliado (afafiCodigo, afafiDepartamento, afafiCiudad, afafiFechaNacimiento, afafiSexo, afafiFechaAfiliacion, afafiFechaBaja, afafiMatricula, afafiNroIDMatricula, afafiCodigoDeRefencia, afafiTipoAfiliado, afafiClaseAfiliado, afafiParentesco, afafiTitular, afafiEstado) VALUES
    (1001, 7, 'Santa Cruz', '1980-03-15', 3, '2010-01-01', NULL, 'M-1001', 1, 'R1001', 'T', 1, 0, 1001, 'A'),
    (1003, 7, 'Santa Cruz', '1975-06-01', 3, '2010-01-01', NULL, 'M-1003', 1, 'R1003', 'T', 1, 0, 1003, 'A'),
    (1004, 7, 'Santa Cruz', '1985-01-20', 3, '2010-01-01', NULL, 'M-1004', 1, 'R1004', 'T', 1, 0, 1004, 'A'),
    (1005, 7, 'Santa Cruz', '1970-09-09', 3, '2010-01-01', NULL, 'M-1005', 1, 'R1005', 'T', 1, 0, 1005, 'A'),
    (1006, 7, 'Santa Cruz', '1972-02-02', 2, '2010-01-01', NULL, 'M-1006', 2, 'R1006', 'B', 1, 1, 1005, 'A'),
    (1008, 7, 'Santa Cruz', '1990-04-04', 3, '2010-01-01', NULL, 'M-1008', 1, 'R1008', 'T', 1, 0, 1008, 'A'),
    (1009, 7, 'Santa Cruz', '1992-05-05', 2, '2010-01-01', NULL, 'M-1009', 1, 'R1009', 'T', 1, 0, 1009, 'A'),
    (1010, 7, 'Santa Cruz', '1988-07-07', 2, '2010-01-01', NULL, 'M-1010', 1, 'R1010', 'T', 1, 0, 1010, 'A'),
    (1011, 7, 'Santa Cruz', '1987-08-08', 2, '2010-01-01', NULL, 'M-1011', 1, 'R1011', 'T', 1, 0, 1011, 'A'),
    (1012, 7, 'Santa Cruz', '1983-10-10', 3, '2010-01-01', NULL, 'M-1012', 1, 'R1012', 'T', 1, 0, 1012, 'A'),
    (1013, 7, 'Santa Cruz', '1984-11-11', 2, '2010-01-01', NULL, 'M-1013', 1, 'R1013', 'T', 1, 0, 1013, 'A'),
    (1014, 7, 'Santa Cruz', '1986-12-12', 3, '2010-01-01', NULL, 'M-1014', 1, 'R1014', 'T', 1, 0, 1014, 'A'),
    (1015, 7, 'Santa Cruz', '1989-02-14', 2, '2010-01-01', NULL, 'M-1015', 1, 'R1015', 'T', 1, 0, 1015, 'A'),
    (1020, 7, 'Santa Cruz', '2004-03-03', 2, '2022-01-01', NULL, 'M-1020', 1, 'R1020', 'E', 1, 0, 1020, 'A'),
    (1021, 7, 'Santa Cruz', '2012-01-01', 3, '2012-02-01', NULL, 'M-1021', 2, 'R1021', 'B', 1, 3, 1001, 'A');

INSERT INTO afContrato (afcontAfiliado, afcontFechaVencimiento, afcontEstado) VALUES
    (1001, '2099-12-31', 'A'), (1003, '2020-01-31', 'A'), (1004, '2099-12-31', 'A'), (1005, '2099-12-31', 'A'),
    (1006, '2099-12-31', 'A'), (1008, '2099-12-31', 'A'), (1009, '2099-12-31', 'A'), (1010, '2099-12-31', 'A'),
    (1011, '2099-12-31', 'A'), (1012, '2099-12-31', 'A'), (1013, '2099-12-31', 'A'), (1014, '2099-12-31', 'A'),
    (1015, '2099-12-31', 'A'), (1020, '2099-12-31', 'A'), (1021, '2099-12-31', 'A');

-- 4 inactiva y 5 fuera de la web: no se listan; 6 no tiene horarios.
INSERT INTO fiEspecialidad (fiespCodigo, fiespDescripcion, fiespEstado, fiespWeb, fiespBiometrico) VALUES
    (1, 'Medicina General', 'A', 'S', 'N'), (2, 'Pediatria', 'A', 'S', 'N'), (3, 'Ginecologia', 'A', 'S', 'N'),
    (4, 'Cardiologia', 'I', 'S', 'N'), (5, 'Traumatologia', 'A', 'N', 'N'), (6, 'Dermatologia', 'A', 'S', 'N'),
    (7, 'Odontologia', 'A', 'S', 'N'), (8, 'Neurologia', 'A', 'S', 'N');

UPDATE fiParametros SET fipaValor = '2' WHERE fipaNombre = 'EspecialidadesMenoresDeEdad';
UPDATE fiParametros SET fipaValor = '3' WHERE fipaNombre = 'EspecialidadesSexoFemenino';
UPDATE fiParametros SET fipaValor = '7' WHERE fipaNombre = 'ExcepcionLimiteEspecialidades';
-- Estudiantes en modo DIA: piden el mismo dia, desde las 00:00 hasta la hora de inicio de la atencion.
UPDATE fiParametros SET fipaValor = 'DIA' WHERE fipaNombre = 'TipoHorarioInternetEstudiantes';
UPDATE fiParametros SET fipaValor = '00:00:00' WHERE fipaNombre IN ('HorarioInicioInternetEstudiantesDia', 'MinAtencionAntesInternetEstudiantesDia');

INSERT INTO fiMedico (fimeCodigo, fimeRegMedico, fimeEstado, fimeHorLibre, fimeAtencion, fimeEspecialidad, usr, fhr) VALUES
    (101, 'RM-101', 'A', 'N', 'C', 1, 'admin', '20100101 00:00:00'),
    (102, 'RM-102', 'A', 'N', 'C', 2, 'admin', '20100101 00:00:00'),
    (103, 'RM-103', 'A', 'N', 'C', 3, 'admin', '20100101 00:00:00'),
    (104, 'RM-104', 'A', 'N', 'C', 1, 'admin', '20100101 00:00:00'),
    (107, 'RM-107', 'A', 'N', 'C', 7, 'admin', '20100101 00:00:00'),
    (108, 'RM-108', 'A', 'N', 'C', 8, 'admin', '20100101 00:00:00');

INSERT INTO fiConsultorio (ficonCodigo, ficonDescripcion, ficonDireccion, ficonTelf, ficonLugar, ficonEst) VALUES
    (1, 'Consultorio 1', 'Av. Principal 100', '3300000', 'Planta baja', 'A'),
    (2, 'Consultorio 2', 'Av. Principal 100', '3300001', 'Primer piso', 'A');

-- Horarios para cada dia de la semana (0 = domingo). Abiertos: desde 7 dias antes hasta el fin del dia;
-- el del medico 104 no se abre nunca (desde las 23:59:59 del mismo dia).
INSERT INTO fiHorario (fihoCodigoConsultorio, fihoCodigoMedico, fihoDia, fihoTurno, fihoHoraI, fihoHoraF, fihoCupo, fihoCupoAd, fihoDiasAntesIni, fihoHoraIniFichas, fihoDiasAntesFin, fihoHoraFinFichas, fihoTipoAsegurado)
SELECT c, m, d.dia, 1, '08:00:00', '12:00:00', cupo, 0, ini, hora, 0, '23:59:59', 'A'
FROM (SELECT 0 AS dia UNION SELECT 1 UNION SELECT 2 UNION SELECT 3 UNION SELECT 4 UNION SELECT 5 UNION SELECT 6) d,
     (SELECT 1 AS c, 101 AS m, 10 AS cupo, 7 AS ini, '00:00:00' AS hora
      UNION SELECT 1, 102, 10, 7, '00:00:00' UNION SELECT 2, 103, 10, 7, '00:00:00'
      UNION SELECT 2, 104, 10, 0, '23:59:59' UNION SELECT 2, 107, 10, 7, '00:00:00'
      UNION SELECT 1, 108, 2, 7, '00:00:00') h;

-- Horarios de estudiantes (E): el del medico 101 empieza a las 23:59:59 (abierto todo el dia en modo DIA);
-- el del medico 104 empieza a las 00:00:00 (ya empezado: cerrado).
INSERT INTO fiHorario (fihoCodigoConsultorio, fihoCodigoMedico, fihoDia, fihoTurno, fihoHoraI, fihoHoraF, fihoCupo, fihoCupoAd, fihoDiasAntesIni, fihoHoraIniFichas, fihoDiasAntesFin, fihoHoraFinFichas, fihoTipoAsegurado)
SELECT c, m, d.dia, 1, hi, '23:59:59', 10, 0, 0, '00:00:00', 0, '23:59:59', 'E'
FROM (SELECT 0 AS dia UNION SELECT 1 UNION SELECT 2 UNION SELECT 3 UNION SELECT 4 UNION SELECT 5 UNION SELECT 6) d,
     (SELECT 1 AS c, 101 AS m, '23:59:59' AS hi UNION SELECT 2, 104, '00:00:00') h;
